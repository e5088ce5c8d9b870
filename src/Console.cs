/*
 * Shows captured Unity log messages in a UI Text. HandleLog appends each message to a list. Update
 * rebuilds the whole text whenever the count changes or a forced refresh is pending. Init must run
 * first, because it creates the list and subscribes to logs.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

[RequireComponent (typeof(Text))]
public class Console : MonoBehaviour
{
	public struct Log
	{
		public string message;
		public string stackTrace;
		public LogType type;
	}

	private Text _text;
	private int _lastLogsCount;
	private bool _forceUpdate;
	private bool _collapse;

	private List<Log> _logs;

	public void Init()
	{
		_text = GetComponent<Text>();
		_logs = new List<Log>();

		_collapse = false;
		_forceUpdate = false;
		// A screen at 320 dpi gives a font size of 40.
		_text.fontSize = Mathf.FloorToInt(Screen.dpi) / 8;

		Application.logMessageReceived += HandleLog;
	}

	public void Clear()
	{
		Debug.Log ("Clear Console");
		_logs.Clear();
		_forceUpdate = true;
	}

	public void ToggleCollapse()
	{
		_collapse = !_collapse;
		_forceUpdate = true;
	}

	private void Update()
	{
		if (_lastLogsCount != _logs.Count || _forceUpdate)
		{
			_forceUpdate = false;
			_text.text = string.Empty;
			for (int i = 0; i < _logs.Count; i++)
			{
				Log log = _logs[i];
				if (_collapse)
				{
					// Skips a message equal to the one just before it, so A, A, B, A shows as A,
					// B, A.
					bool matched = i > 0 && log.message == _logs[i - 1].message;
					if (matched)
					{
						continue;
					}
				}

				// Errors, exceptions and asserts are shown in red together with their stack trace.
				if (log.type == LogType.Error || log.type == LogType.Exception || log.type == LogType.Assert)
				{
					AddStackTrace(log);
				}
				else
				{
					AddLine(log.message);
				}
			}
			_lastLogsCount = _logs.Count;

			// Once the text reaches 16000 characters, the list is emptied. The next Update sees
			// the count change and rebuilds the text empty.
			if (_text.text.Length >= 16000)
			{
				_logs.Clear();
			}
		}
	}

	private void AddLine(string line)
	{
		_text.text += line + "\n";
	}

	private void AddStackTrace(Log log)
	{
		AddLine("<color=red>" + log.message);
		_text.text +=  log.stackTrace + "</color>\n";
	}

	public void HandleLog(string message, string stackTrace, LogType type)
	{
		_logs.Add(new Log{message = message, stackTrace = stackTrace, type = type});
	}

	protected void OnDestroy()
	{
		Application.logMessageReceived -= HandleLog;
	}
}
