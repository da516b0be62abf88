// Stand-in for the Unity engine: the UI parts the scripts use and the button events.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public class UnityEvent
	{
		readonly List<UnityAction> listeners = new List<UnityAction>();

		public void AddListener(UnityAction call) { listeners.Add(call); }

		public void Invoke()
		{
			foreach (UnityAction call in listeners.ToArray()) {
				call();
			}
		}

		// A copied object's listeners call the copies of their targets.
		internal UnityEvent Copy(Dictionary<object, object> map)
		{
			var copy = new UnityEvent();
			foreach (UnityAction call in listeners) {
				copy.AddListener(call.Target != null && map.TryGetValue(call.Target, out object target)
					? (UnityAction)Delegate.CreateDelegate(typeof(UnityAction), target, call.Method)
					: call);
			}
			return copy;
		}
	}
}

namespace UnityEngine.UI
{
	public class Text : Behaviour
	{
		public string text = string.Empty;
	}

	public class Image : Behaviour
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class Button : Behaviour
	{
		public Events.UnityEvent onClick = new Events.UnityEvent();

		public Image image => GetComponent<Image>();
	}
}
