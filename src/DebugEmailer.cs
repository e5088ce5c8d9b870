/*
 * In debug builds only, collects Unity log output and, on request, emails the given game data, the
 * log and a half-size screenshot over SMTP. EmailData starts a coroutine that raises the overlay
 * flag, waits briefly, builds the message and attachments, and sends it. While the flag is set,
 * OnGUI draws a full-screen "sending" overlay.
 */
using UnityEngine;
using System;

using System.Collections;
using System.Net;
using System.Net.Mail;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

using System.IO;
using System.Text;

public class DebugEmailer : MonoBehaviour
{
	public Camera ScreenshotCamera;
	/// <summary>
	/// OnGUI draws the overlay only while this is true.
	/// </summary>
	private bool _takingScreenshot;

	public bool TakeScreenshot = true;
	public bool AttachLogs = true;
	public string SenderEmail = "reports@studio.example";
	public string SenderPassword = "YOUR_SMTP_PASSWORD";
	public string RecipientEmail = "developer@studio.example";
	public string EmailSubject = "Error report";
	public string SmtpHost = "smtp.gmail.com";
	public int SmtpPort = 587;
	public bool SmtpSsl = true;
	private string _log = string.Empty;
	private Texture2D _overlayTexture;

	private void Awake()
	{
		// Destroy takes effect at the end of the frame, so the subscription below still happens
		// and OnDestroy removes it.
		if (!Debug.isDebugBuild)
		{
			Destroy(gameObject);
		}
		if (AttachLogs)
		{
			Application.logMessageReceived += HandleLog;
		}
	}

	private void HandleLog(string logString, string stackTrace, LogType type){
		// Plain logs keep only the message. Warnings and errors also keep their stack trace.
		if (type == LogType.Log) {
			_log += logString + "\n\n";
		} else {
			_log += logString + "\n" + stackTrace + "\n";
		}
	}

	private void OnDestroy()
	{
		if (AttachLogs)
		{
			Application.logMessageReceived -= HandleLog;
		}
		// Frees the overlay texture that OnGUI created.
		Destroy(_overlayTexture);
	}

	public void EmailData(string data, Action callback)
	{
		StartCoroutine(SendEmail(data, callback));
	}

	private IEnumerator SendEmail(string data, Action callback)
	{

		_takingScreenshot = true;

		// The pause lets OnGUI draw the overlay before the blocking work begins.
		yield return new WaitForSeconds(0.1f);


		// Send email
		MailMessage mail = new MailMessage();
		mail.From = new MailAddress(SenderEmail);
		mail.To.Add(RecipientEmail);
		// The current time goes into the subject and every attachment name, so each report
		// differs.
		mail.Subject = EmailSubject + " " + System.DateTime.Now;
		mail.Body = "Attached is the current game data";
		if (AttachLogs)
		{
			mail.Body += " as well as the game logs";
		}
		if (TakeScreenshot)
		{
			mail.Body += " and a screen shot";
		}

		byte[] attachmentBytes = Encoding.UTF8.GetBytes(data);
		MemoryStream stream = new MemoryStream(attachmentBytes);
		string fileName = "data" + System.DateTime.Now + ".txt";

		Attachment attachment = new Attachment(stream, fileName);
		mail.Attachments.Add(attachment);

		if (AttachLogs)
		{
			attachmentBytes = Encoding.UTF8.GetBytes(_log);
			stream = new MemoryStream(attachmentBytes);
			fileName = "logs" + System.DateTime.Now + ".txt";
			attachment = new Attachment(stream, fileName);
			mail.Attachments.Add(attachment);
		}

		if (TakeScreenshot)
		{
			// This object is hidden for the camera render and shown again straight afterwards.
			gameObject.SetActive(false);
			// A 1920x1080 screen gives a 960x540 capture with a 24-bit depth buffer.
			RenderTexture rt = new RenderTexture(Screen.width / 2, Screen.height / 2, 24);
			ScreenshotCamera.targetTexture = rt;
			Texture2D screenShot =
				new Texture2D(Screen.width / 2, Screen.height / 2, TextureFormat.RGB24, false);
			ScreenshotCamera.Render();
			// ReadPixels reads from the active render texture, so the target must be made active
			// first and reset afterwards.
			RenderTexture.active = rt;
			screenShot.ReadPixels(new Rect(0, 0, Screen.width / 2, Screen.height / 2), 0, 0);
			ScreenshotCamera.targetTexture = null;
			RenderTexture.active = null;
			Destroy(rt);
			byte[] ba = screenShot.EncodeToPNG();
			Destroy(screenShot);

			MemoryStream screenshot = new MemoryStream(ba);
			attachment = new Attachment(screenshot, "ScreenShot" + System.DateTime.Now + ".png");
			mail.Attachments.Add(attachment);

			gameObject.SetActive(true);
		}

		SmtpClient smtpClient = new SmtpClient(SmtpHost);
		smtpClient.Port = SmtpPort;
		smtpClient.Credentials =
			new System.Net.NetworkCredential(SenderEmail, SenderPassword);
		smtpClient.EnableSsl = SmtpSsl;

		// Accepts a server certificate only when there are no SSL policy errors. The setting is
		// process-wide, so it also covers other connections.
		ServicePointManager.ServerCertificateValidationCallback =
			delegate(object s, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
			{
				return sslPolicyErrors == SslPolicyErrors.None;
			};
		// Send is synchronous and runs on the main thread, so the frame stalls until the mail is
		// delivered or an exception is thrown; on an exception the overlay still goes, but the
		// callback never runs.
		try
		{
			smtpClient.Send(mail);
		}
		finally
		{
			_takingScreenshot = false;
		}
		// Runs only when Send returns without an exception.
		if (callback != null)
		{
			callback();
		}
	}

	private void OnGUI()
	{
		if (_takingScreenshot)
		{
			// Changes the shared skin's label style in place, which also affects other labels
			// drawn with it.
			GUIStyle t = GUI.skin.GetStyle("Label");
			t.alignment = TextAnchor.MiddleCenter;
			t.fontSize = 50;
			t.fontStyle = FontStyle.Bold;
			if (_overlayTexture == null)
			{
				// Created once, stretched across the screen, and freed in OnDestroy.
				_overlayTexture = new Texture2D(1,1);
			}
			GUI.DrawTexture(new Rect(0,0, Screen.width, Screen.height), _overlayTexture);
			GUI.color = Color.black;
			GUI.Label(new Rect(0, 0, Screen.width, Screen.height), "SENDING DATA\nplease wait.", t);
		}
	}
}
