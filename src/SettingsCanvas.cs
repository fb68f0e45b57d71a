using UnityEngine;
using TMPro;

/// <summary>
/// The settings screen with the music and sound-effect volumes, opened from the main menu and
/// from a match.
/// </summary>
public class SettingsCanvas : MonoBehaviour
{
    public ObjectReferences objrefs;
    public TextMeshProUGUI musicvolumetext, sfxvolumetext;

    void OnEnable()
    {
        ShowVolumes(false);
    }

    public void SetMusicVolume(float v)
    {
        ValberixGames.ps.volumemusic = Mathf.Clamp01(v);
        objrefs.audiomanager.AdjustMusicVolume();
        ShowVolumes(true);
    }

    public void SetSfxVolume(float v)
    {
        ValberixGames.ps.volumesfx = Mathf.Clamp01(v);
        ShowVolumes(true);
        // A sample at the new volume, so the player hears it.
        objrefs.audiomanager.PlaySfx(4);
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Shows both volumes in percent, saving first when save is true.
    /// </summary>
    void ShowVolumes(bool save)
    {
        if (save)
        {
            ValberixGames.Save();
        }
        musicvolumetext.text = "Music " + Mathf.RoundToInt(ValberixGames.ps.volumemusic * 100) + "%";
        sfxvolumetext.text = "Sfx " + Mathf.RoundToInt(ValberixGames.ps.volumesfx * 100) + "%";
    }
}
