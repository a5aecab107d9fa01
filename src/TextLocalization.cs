using System;
using UnityEngine;
using UnityEngine.UI;

// Keeps its Text in the current language: the text comes from refreshString, asked again on enable and on a language switch.
[RequireComponent(typeof(Text))]
public class TextLocalization : MonoBehaviour
{
	private Func<string> _refreshString;

	public Func<string> refreshString {
		get { return _refreshString; }
		set {
			_refreshString = value;
			Refresh();
		}
	}

	void OnEnable()
	{
		Refresh();
	}

	public void Refresh()
	{
		if (_refreshString != null) {
			GetComponent<Text>().text = _refreshString();
		}
	}
}
