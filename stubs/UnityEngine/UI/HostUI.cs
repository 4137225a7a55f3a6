// Stand-in for the player's hands on Unity's UI: the host facade's UI actions (click, type, drag, list).
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
	public static partial class Host
	{
		// Draw order: canvas sorting order first, then hierarchy order (later siblings are drawn on top).
		static int UiCompare(Component a, Component b)
		{
			int c = UiSortingOrder(a).CompareTo(UiSortingOrder(b));
			if (c != 0) return c;
			List<int> ka = UiPath(a.transform), kb = UiPath(b.transform);
			for (int i = 0; i < Math.Min(ka.Count, kb.Count); i++)
				if (ka[i] != kb[i]) return ka[i].CompareTo(kb[i]);
			return ka.Count.CompareTo(kb.Count);
		}

		static List<int> UiPath(Transform t)
		{
			var k = new List<int>();
			for (; t != null; t = t.parent) k.Insert(0, t.GetSiblingIndex());
			return k;
		}

		static int UiSortingOrder(Component c)
		{
			Canvas found = null;
			for (Transform t = c.transform; t != null; t = t.parent)
			{
				Canvas cv = t.GetComponent<Canvas>();
				if (cv == null) continue;
				found = cv;
				if (cv.overrideSorting) break;
			}
			return found != null ? found.sortingOrder : 0;
		}

		static List<T> UiActive<T>(Func<T, bool> keep) where T : Component
		{
			var list = new List<T>();
			foreach (T c in Object.FindObjectsOfType<T>())
				if (c != null && c.gameObject.activeInHierarchy && (!(c is Behaviour b) || b.enabled) && keep(c)) list.Add(c);
			list.Sort(UiCompare);
			return list;
		}

		static PointerEventData UiPointer(GameObject go)
		{
			Vector2 p = go.transform.position;
			return new PointerEventData(EventSystem.current) { position = p, pressPosition = p, button = PointerEventData.InputButton.Left };
		}

		// Clicks the frontmost active object of that name that takes pointer clicks (itself or, for a label, its parent).
		public static bool Click(string name)
		{
			List<MonoBehaviour> own = UiActive<MonoBehaviour>(c => c.gameObject.name == name && c is IPointerClickHandler);
			GameObject target = own.Count > 0 ? own[own.Count - 1].gameObject : null;
			if (target == null)
			{
				List<Transform> named = UiActive<Transform>(t => t.gameObject.name == name && ExecuteEvents.GetEventHandler<IPointerClickHandler>(t.gameObject) != null);
				if (named.Count > 0) target = ExecuteEvents.GetEventHandler<IPointerClickHandler>(named[named.Count - 1].gameObject);
			}
			if (target == null) return false;
			Button button = target.GetComponent<Button>();
			if (button != null && button.isActiveAndEnabled && !button.IsInteractable()) return false;
			PointerEventData ed = UiPointer(target);
			ed.clickCount = 1;
			ed.clickTime = Time.time;
			ed.pointerPress = target;
			EventSystem.s_PointerOver = target;
			ExecuteEvents.Execute(target, ed, ExecuteEvents.pointerDownHandler);
			ExecuteEvents.Execute(target, ed, ExecuteEvents.pointerUpHandler);
			return ExecuteEvents.Execute(target, ed, ExecuteEvents.pointerClickHandler);
		}

		// Focuses the field (selecting its text), types each character through its validator, then ends the edit.
		public static bool Type(string inputFieldName, string text)
		{
			List<InputField> fields = UiActive<InputField>(f => f.gameObject.name == inputFieldName);
			if (fields.Count == 0) return false;
			InputField field = fields[fields.Count - 1];
			if (!field.IsInteractable()) return false;
			EventSystem.s_PointerOver = field.gameObject;
			field.ActivateInputField();
			string typed = "";
			foreach (char c in text ?? "") typed = field.TypeChar(typed, c);
			field.DeactivateInputField();
			return true;
		}

		// Drags the object's drag handler (found up its hierarchy) by delta: a touch held over a few frames, with
		// begin-drag after the touch-down frame, a drag after each move frame and end-drag after the release frame.
		public static bool Drag(GameObject go, Vector2 delta)
		{
			if (go == null || !go.activeInHierarchy) return false;
			GameObject target = ExecuteEvents.GetEventHandler<IDragHandler>(go);
			if (target == null) return false;
			PointerEventData ed = UiPointer(go);
			Vector2 start = ed.position;
			ed.pointerDrag = target;
			EventSystem.s_PointerOver = go;
			Touch(start, TouchPhase.Began);
			Step();
			ed.dragging = true;
			ExecuteEvents.Execute(target, ed, ExecuteEvents.beginDragHandler);
			const int steps = 5;
			for (int i = 1; i <= steps; i++)
			{
				Vector2 p = start + delta * (i / (float)steps);
				ed.delta = p - ed.position;
				ed.position = p;
				EventSystem.s_PointerOver = go;
				Touch(p, TouchPhase.Moved);
				Step();
				ExecuteEvents.Execute(target, ed, ExecuteEvents.dragHandler);
			}
			ed.delta = Vector2.zero;
			ed.dragging = false;
			EventSystem.s_PointerOver = go;
			Touch(ed.position, TouchPhase.Ended);
			Step();
			ExecuteEvents.Execute(target, ed, ExecuteEvents.endDragHandler);
			return true;
		}

		public static List<string> ActiveTexts()
		{
			var list = new List<string>();
			foreach (Text t in UiActive<Text>(t => !string.IsNullOrEmpty(t.text))) list.Add(t.text);
			return list;
		}
	}
}
