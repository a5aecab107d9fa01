using UnityEngine;


/// <summary>
/// Klasa oznaczająca obiekt Buttona w celu wywołania odpowiedniej funkcji w klasie LanguageSelectionUi po jego naciśnięciu.
/// </summary>
[RequireComponent( typeof(UnityEngine.UI.Button) )]
public class LanguageSelectionButton : MonoBehaviour {

	/// <summary>
	/// Kod języka zgodnie ze standardem podanym w klasie Language.
	/// </summary>
	[Tooltip("Kod języka")]
	public string languageCode;

	/// <summary>
	/// Referencja do instancji LanguageSelectionUi która zajmuje się ustawieniem odpowiedniej wartości.
	/// </summary>
	[Tooltip("Referencja do instancji LanguageSelectionUi odpowiedzialnej za ten button")]
	public LanguageSelectionUi languageSelectionUi;

	/// <summary>
	/// Metoda buduje kod języka z nazwy obiektu Buttona.
	/// </summary>
	public void Awake()
	{
		if( languageCode == null || languageCode == "" )
		{
			languageCode = gameObject.name;
		}
	}

	/// <summary>
	/// Metoda wywoływana po naciśnięciu obiektu button. Propaguje wiadomość do instancji LanguageSelectionUi.
	/// </summary>
	public void ButtonPressed()
	{
		if(languageSelectionUi)
		    languageSelectionUi.LanguageSelected(languageCode);
	}
}
