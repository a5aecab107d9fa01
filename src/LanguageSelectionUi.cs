using UnityEngine;

/// <summary>
/// Klasa kontrolująca wybór języka i uruchamia odpowiednie przełączenia po każdym wybraniu interesującego języka.
/// </summary>
public class LanguageSelectionUi : MonoBehaviour {

    public delegate void EndOfSelecting( bool success );

    public EndOfSelecting handler;

    /// <summary>
    /// Metoda uruchamia przełączenie języków i zapisuje wybór w PlayerPrefs.
    /// </summary>
    public void LanguageSelected( string lang )
    {
        bool success = Language.SwitchLanguage(lang);
		
        if (success)
        {
            PlayerPrefs.SetString("UserSelectedLanguage", lang);
        }
        if (handler != null) handler.Invoke(success);
    }
}
