/*
 * A hub of scene references that other scripts look up by tag. The material and model arrays are
 * read by index: Unit picks unitmodels by specialid, and Unit and Stronghold pick teammats by
 * team. Player data is saved when the application quits.
 */
using Cinemachine;
using UnityEngine;
using UnityEngine.UI;

public class ObjectReferences : MonoBehaviour
{
    public GameObject[] unitmodels;
    public Material[] equipmats;
    public Material[] spellmats;
    /// <summary>
    /// Read by team: index 0 is Left, 1 is Right, and 2 is Neutral.
    /// </summary>
    public Material[] teammats;
    public Sprite[] emotes;

    public AudioManager audiomanager;
    public MainMenu mainmenucanvas;
    public GameCanvas gamecanvas;
    public SettingsCanvas settingscanvas;
    public GameManager gamemanager;
    public TalvizoNetworking lestatnetworking;

    // Start is called before the first frame update
    void Start()
    {
    }

    private void Update()
    {
    }

    public void CameraShake()
    {
        GetComponent<CinemachineImpulseSource>().GenerateImpulse(new Vector3(1, 1, 1));
    }

    private void OnApplicationQuit()
    {
        ValberixGames.Save();
    }
}
