// Stand-in for the game's messages and texts (the game can't run here): the HUD's message list and
// the localization that replaces $tokens with the words of the chosen language.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using UnityEngine;

public class MessageHud : MonoBehaviour
{
    public enum MessageType { Center = 2 }

    public static MessageHud instance { get; private set; }

    /// <summary>Every message shown, localized, in order.</summary>
    public readonly List<(MessageType type, string text)> m_messages = new List<(MessageType, string)>();

    private void Awake() => instance = this;

    public void ShowMessage(MessageType type, string text) => m_messages.Add((type, Localization.instance.Localize(text)));
}

public class Localization
{
    public static Localization instance { get; } = new Localization();

    readonly Dictionary<string, string> m_translations = new Dictionary<string, string>();

    /// <summary>Loads the language's words; the stand-in game has none of its own, so the list starts empty.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool SetupLanguage(string language)
    {
        m_translations.Clear();
        return true;
    }

    private void AddWord(string key, string value) => m_translations[key] = value;

    /// <summary>Replaces each $token that has a word; other tokens stay as they are.</summary>
    public string Localize(string text) =>
        Regex.Replace(text, @"\$(\w+)", m => m_translations.TryGetValue(m.Groups[1].Value, out string word) ? word : m.Value);
}
