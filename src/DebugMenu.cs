/*
 * Wires named child buttons to debug actions and starts with the panel closed. It records every
 * Unity log message and initialises the child Console, which also collects logs separately.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Scaffolding;

public class DebugMenu : MonoBehaviour
{
	public struct Log
	{
		public string message;
		public string stackTrace;
		public LogType type;
	}

	private Console _console;
	public GameObject Panel;

	[HideInInspector] public List<Log> Logs = new List<Log>();

	private void Start()
	{
		// Passing true includes inactive children, so buttons inside the closed panel are wired as
		// well.
		AbstractButton[] buttons = GetComponentsInChildren<AbstractButton>(true);

		foreach (AbstractButton b in buttons)
		{
			// Buttons are matched by GameObject name; any other name gets no handler.
			switch (b.name)
			{
				case "OpenCloseButton":
				b.AddButtonPressedHandler(ShowHideMenu);
				break;

				case "ClearPlayerPrefsButton":
				b.AddButtonPressedHandler(OnClearPlayerPrefsButtonPressed);
				break;

				case "ReloadCMSDataButton":
				b.AddButtonPressedHandler(OnReloadCMSDataButtonPressed);
				break;

				case "ClearLogsButton":
				b.AddButtonPressedHandler(OnClearLogButtonPressed);
				break;

				case "CollapseLogsButton":
				b.AddButtonPressedHandler(OnCollapseLogButtonPressed);
				break;
			}
		}

		// Start Closed
		ShowHideMenu(null);

		// Hook up console
		Application.logMessageReceived += HandleLog;
		// Also searches inactive children. Init must run before the Console's Update uses its
		// list.
		Console console = GetComponentInChildren<Console>(true);
		console.Init();
		AttachConsole(console);
	}

	private void ShowHideMenu(AbstractButton button)
	{
		// A null button (the start) closes the panel; the OpenCloseButton toggles it.
		Panel.SetActive(button != null && !Panel.activeSelf);
	}

	private void OnClearPlayerPrefsButtonPressed(AbstractButton button)
	{
		Brararia.Services.Data.Clear();
	}

	private void OnReloadCMSDataButtonPressed(AbstractButton button)
	{
		Brararia.Services.CMS.RefreshContentDuringRuntime();
	}

	private void OnClearLogButtonPressed(AbstractButton button)
	{
		// _console is set only at the end of Start, so buttons pressed earlier do nothing.
		if (_console != null)
		{
			_console.Clear();
		}
	}

	private void OnCollapseLogButtonPressed(AbstractButton button)
	{
		if (_console != null)
		{
			_console.ToggleCollapse();
		}
	}

	/// <summary>
	/// Allows the DebugConsole to read info from the menu
	/// </summary>
	/// <param name="console">Console.</param>
	public void AttachConsole(Console console)
	{
		_console = console;
	}

	public void HandleLog(string message, string stackTrace, LogType type)
	{
		// Entries are added to Logs and never removed by this class.
		Logs.Add(new Log{message = message, stackTrace = stackTrace, type = type});
	}

	private void OnDestroy()
	{
		// Removes the handler so the destroyed menu no longer receives log messages.
		Application.logMessageReceived -= HandleLog;
	}
}
