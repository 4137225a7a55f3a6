using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Validator class to validate an input GUI Text field name to be only letters from the alphabet.
/// </summary>
[RequireComponent(typeof(InputField))]
public class CustomNameValidator : MonoBehaviour
{
    private void Awake()
    {
        var inputField = this.GetComponent<InputField>();
        inputField.onValidateInput += Validate;
    }

    /// <summary>
    /// Returning '\0' makes InputField drop the character, so only letters are kept, including
    /// non-Latin ones.
    /// </summary>
    private char Validate(string text, int charIndex, char charToValidate)
    {
        if (!char.IsLetter(charToValidate))
        {
            charToValidate = '\0';
        }

        return charToValidate;
    }
}
