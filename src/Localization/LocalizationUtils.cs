/*
 * Keeps a map from each text field to its string key. It sets the translated text when a field is
 * registered and translates every field again when OnLanguageChanged runs. AddTranslationButton
 * styles a clip's tfLabel, registers it the same way and, once per clip, hooks the clip's mouse
 * events to AC2_Interface.
 */
using System.Collections.Generic;
using UnityEngine;
using pumpkin.display;
using pumpkin.events;
using pumpkin.text;

/// <summary>
/// Fills the interface's texts and buttons from the strings and fills them again when the
/// language changes. A translated button routes its mouse events to the Interface.
/// </summary>
public class LocalizationUtils : MonoBehaviour
{
	protected Dictionary<TextField, string> texts = new Dictionary<TextField, string>();

	public void AddTranslationText(TextField textField, string text)
	{
		// Keyed by field, so registering the same field again replaces its key instead of adding a
		// second entry.
		texts[textField] = text;
		textField.text = Localizations.Instance.Translate(text);
	}

	public void AddTranslationButton(MovieClip mc, string key, LocalizedButton.Alignment alignment, Color color, bool fitSize = false)
	{
		LocalizedButton button = new LocalizedButton(mc, alignment);
		TextField label = mc.getChildByName<TextField>("tfLabel");
		label.textFormat.color = color;
		label.textFormat.fitSize = fitSize;
		// Centred labels are shifted left by half their width; for example, width 120 gives x -60.
		label.x = alignment == LocalizedButton.Alignment.center ? -label.width * 0.5f : 0.0f;
		AddTranslationText(label, key);

		// Only the first call for a clip adds listeners, and they keep the LocalizedButton made in
		// that call.
		if (!mc.hasEventListener(MouseEvent.MOUSE_DOWN))
		{
			AC2_Interface interfaces = GameObject.FindGameObjectWithTag("Interface").GetComponent<AC2_Interface>();
			mc.addEventListener(MouseEvent.MOUSE_DOWN, e => interfaces.OnTranslationBtnsClick(button));
			mc.addEventListener(MouseEvent.MOUSE_ENTER, e => interfaces.OnTranslationBtnsEnter(button));
			mc.addEventListener(MouseEvent.MOUSE_LEAVE, e => interfaces.OnTranslationBtnsLeave(button));
		}
	}

	void OnLanguageChanged()
	{
		foreach (KeyValuePair<TextField, string> entry in texts)
			entry.Key.text = Localizations.Instance.Translate(entry.Value);
	}
}
