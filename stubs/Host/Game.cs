// Stand-in for the game's own types (global namespace) that the plug-in calls: characters, their
// nameplates, the scene flag, the language setting and the font swapper. Written from their callers.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Photon.Pun;
using TMPro;
using UnityEngine;

public class Character : MonoBehaviour
{
    public static List<Character> AllCharacters = new List<Character>();
    public static Character localCharacter;

    public CharacterRefs refs = new CharacterRefs();

    public PhotonView photonView => GetComponent<PhotonView>();

    // The plain name is the owner's nickname.
    public string characterName => photonView.Owner.NickName;

    private void Awake()
    {
        AllCharacters.Add(this);
        if (photonView.Owner == PhotonNetwork.LocalPlayer)
        {
            localCharacter = this;
        }
    }

    private void OnDestroy()
    {
        AllCharacters.Remove(this);
    }
}

public class CharacterRefs
{
    public CharacterCustomization customization = new CharacterCustomization();
}

public class CharacterCustomization
{
    public Color PlayerColor;
}

public class CharacterInteractible : MonoBehaviour
{
    public Character character;
}

public class PlayerName : MonoBehaviour
{
    public TextMeshProUGUI text;
    public CharacterInteractible characterInteractable;
}

public class UIPlayerNames : MonoBehaviour
{
    public PlayerName[] playerNameText = new PlayerName[0];

    private void Update()
    {
        for (int i = 0; i < playerNameText.Length; i++)
        {
            UpdateName(i);
        }
    }

    /// <summary>Writes the character's plain name into its nameplate; kept from inlining so a patch takes.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void UpdateName(int index)
    {
        PlayerName nameplate = playerNameText[index];
        nameplate.text.text = nameplate.characterInteractable.character.characterName;
    }
}

public static class GameHandler
{
    // Set by whoever plays the game's part as it enters or leaves a level.
    public static bool IsInGameplayScene { get; set; }
}

public static class LocalizedText
{
    public enum Language
    {
        English = 0,
        SimplifiedChinese,
        TraditionalChinese
    }

    public static Language CURRENT_LANGUAGE;
}

public class FontFallbackSwapper : MonoBehaviour
{
    public static FontFallbackSwapper instance;

    public TMP_FontAsset mainBaseFont;
}
