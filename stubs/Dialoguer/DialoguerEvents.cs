// Stands in for Dialoguer's DialoguerEvents: the events a running dialogue raises.
using System;

public class DialoguerEvents
{
	public event Action onStarted;
	public event Action onEnded;
	/// <summary>
	/// Raised when a dialogue is broken off rather than run to its end; the game never does that.
	/// </summary>
	public event Action onInstantlyEnded;
	public event Action<DialoguerTextData> onTextPhase;
	/// <summary>
	/// Raised when a dialogue that showed text ends, as its text window closes.
	/// </summary>
	public event Action onWindowClose;
	/// <summary>
	/// A message phase: the message and its metadata.
	/// </summary>
	public event Action<string, string> onMessageEvent;
	public event Action onWaitStart;
	public event Action onWaitComplete;

	public void ClearAll()
	{
		onStarted = null;
		onEnded = null;
		onInstantlyEnded = null;
		onTextPhase = null;
		onWindowClose = null;
		onMessageEvent = null;
		onWaitStart = null;
		onWaitComplete = null;
	}

	internal void Started() { if(onStarted != null) onStarted(); }
	internal void Ended() { if(onEnded != null) onEnded(); }
	internal void TextPhase(DialoguerTextData data) { if(onTextPhase != null) onTextPhase(data); }
	internal void WindowClose() { if(onWindowClose != null) onWindowClose(); }
	internal void MessageEvent(string message, string metadata) { if(onMessageEvent != null) onMessageEvent(message, metadata); }
	internal void WaitStart() { if(onWaitStart != null) onWaitStart(); }
	internal void WaitComplete() { if(onWaitComplete != null) onWaitComplete(); }
}
