/*
 * Declares Unity-serializable structs that describe view flow. A FlowItem ties an entry point and
 * a button name to a FlowOption and a FlowPopupOption, and the popup option's list holds further
 * FlowOptions. A FlowSnapshot records an open view, its overlays and a transition.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Scaffolding;


[System.Serializable]
public struct FlowItem
{
	public string EntryPoint;
	public string ButtonName;
	public FlowOption Options;
	public FlowPopupOption PopupOptions;
}

[System.Serializable]
public struct FlowSnapshot
{
	public string OpenView;
	public List<string> OpenOverlays;
	public string Transition;
}

[System.Serializable]
public struct FlowOption
{
	public ViewType OpenAsType;
	public ViewOpenType OpenOrCloseView;
	public string TransitionType;
	public string PopupType;
	public string ExitPoint;
}

[System.Serializable]
public struct FlowPopupOption
{
	public string BodyText;
	public string YesText;
	public string NoText;
	public List<FlowOption> Options;
}
