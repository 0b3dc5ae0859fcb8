/*
 * Drives the main menu scene. On start it waits a few frames, restores saved state through
 * GameManager, and then resumes a tournament, cancels one, goes straight into the next arcade
 * fight, or just reveals the menu. Arcade and tournament fights show a versus screen that places
 * both blades and their spirit models before loading scene 1. backState records which panel is
 * open, so the Escape or J key and BackButton can step back; the mode setters and SetBackButton
 * update it. Multiplayer loads a Loading scene on top of the menu.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Purchasing;

public class MainMenu : MonoBehaviour
{
    public BladeWorkshop mWork;

    /// <summary>
    /// Read by BackButton: 0 and 3 go from Canvas child 3 back to child 0, 1 goes from child 2 to
    /// child 3, 2 closes the BladeConfig on child 4, and 4 cancels the tournament; -1 matches no
    /// branch, so Back then does nothing.
    /// </summary>
    public int backState;

    public Transform bladePos;
    public Transform blade2Pos;

    /// <summary>
    /// BackButton finds panels by child index, so the sibling order under this transform must stay
    /// fixed.
    /// </summary>
    public Transform Canvas;

    /// <summary>
    /// Both arrays are indexed by a blade's collider value: spiritList for the player's side and
    /// spiritListB for the opponent's.
    /// </summary>
    public Transform[] spiritList;
    public Transform[] spiritListB;

    public Transform pin;
    public Transform pinb;

    public void Start()
    {
        StartCoroutine(Init());
        GameManager.instance.ShowBanner(true);
    }

    public void test()
    {
        // Copies into GameManager.noAds whether the store reports a receipt for the no-ads
        // product.
        GameManager.instance.noAds = IAPButton.IAPButtonStoreManager.Instance.StoreController.products.WithID("noAdsPurchase").hasReceipt;
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.J))
        {
            BackButton();
        }
    }
    
    private IEnumerator Init()
    {
        // The three end-of-frame waits put off the state restore until the other objects in the
        // scene have run their own start-up code.
        yield return new WaitForEndOfFrame();     
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        Pause.state = 0;
        GameManager.instance.EndFight = false;

        Transform canvas = GameObject.Find("Canvas").transform;

        // The empty catch swallows any exception, so a missing child such as "Image" or "Black"
        // quietly ends the remaining steps.
        try
        {
            GameManager.instance.ApplySavedValues();

            // The branch order sets the priority: a tournament under way (arenaType false with
            // wins) comes first, then a tournamentVictories of -1 cancels it, then nextFight
            // starts the next arcade fight.
            if(GameManager.instance.arenaType == false && GameManager.instance.tournamentVictories > 0)
            {
                Debug.Log("t");

                // The menu image and touch overlay are hidden because the tournament view replaces
                // them; "Black" is removed only after ShowTournament.
                canvas.Find("Image").gameObject.SetActive(false);
                canvas.Find("TouchScreen").gameObject.SetActive(false);

                GameManager.instance.ShowTournament();

                canvas.Find("Black").gameObject.SetActive(false);

            }
            else if(GameManager.instance.tournamentVictories == -1)
            {
                CancelTournament();
                canvas.Find("Black").gameObject.SetActive(false);

            }else if(GameManager.instance.nextFight == true)
            {
                // "Black" stays active here; VSScreen removes it once the versus screen is built.
                canvas.Find("Image").gameObject.SetActive(false);
                canvas.Find("TouchScreen").gameObject.SetActive(false);

                ArcadeMode();
            }
            else
            {
                canvas.Find("Black").gameObject.SetActive(false);
            }
        }
        catch { }

    }

    public void ArcadeMode()
    {
     
        if(GameManager.instance.arenaType == true)
        {
            // StartCoroutine runs VSScreen only up to its first yield, so ArcadePreload executes
            // before any versus-screen setup.
            StartCoroutine(VSScreen());
            GameManager.instance.ArcadePreload();
        }
        else //Started a tournament
        {
            GameManager.instance.SetupTournament();
            // State 4 makes Back cancel the tournament.
            backState = 4; 
        }

    }

    public void OpenLeaderBoard()
    {
        if (AndroidGameManager.Instance.Authenticated)
        {
            AndroidGameManager.Instance.ShowLeaderboardUI();
        }
    }

    /// <summary>
    /// Purchase callback: any non-null product sets noAds.
    /// </summary>
    public void Fulfill(Product product)
    {

        if (product != null)
        {
            GameManager.instance.noAds = true;
        }

    }

    public void OpenAchievement()
    {
        if (AndroidGameManager.Instance.Authenticated)
        {
            AndroidGameManager.Instance.ShowAchievementsUI();
        }
    }

    public void CancelTournament()
    {
       GameManager.instance.FinishTournament();
    }

    public void TournamentMode()
    {
        GameManager.instance.SetupTournament();
    }

    public void MenuMode()
    {
        SceneManager.LoadScene(0);

    }

    public void SetTournament()
    {
        // Tournaments are offline fights with arenaType false; Back then returns from state 3.
        GameInfo.gGameMode = GameInfo.GameMode.Offline;
        GameManager.instance.arenaType = false;
        backState = 3;
    }

    public void OnClickMultiplayer()
    {
        GameManager.instance.ShowBanner(false);

        GameInfo.gGameMode = GameInfo.GameMode.PvPMode;
        // Loading is added on top of the menu. It is made active so that objects created next
        // belong to it, once it has loaded on the next frame.
        SceneManager.LoadScene("Loading", LoadSceneMode.Additive);
        StartCoroutine(ActivateLoading());
    }

    private IEnumerator ActivateLoading()
    {
        // Waiting one frame lets the additive load finish, so GetSceneByName finds a loaded scene.
        yield return null;
        SceneManager.SetActiveScene(SceneManager.GetSceneByName("Loading"));
    }

    public void SetArena()
    {
        GameInfo.gGameMode = GameInfo.GameMode.Offline;
        GameManager.instance.arenaType = true;
        backState = 0;

    }

    public void OnClickBack()
    {

    }


    public void TournamentFight()
    {
        // SetupTournamentNextFight fills GameManager.mBlades, which VSScreenT reads at indices 0
        // (player) and 1 (opponent).
        GameManager.instance.SetupTournamentNextFight();

        StartCoroutine(VSScreenT());
    }

    private IEnumerator VSScreen()
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        // On a direct next fight the selected blade is rebuilt first, because the workshop has not
        // set it up in this path.
        if (GameManager.instance.nextFight == true)
        {
            mWork.SetUpBlade(mWork.mBlades[mWork.select]);
        }

        yield return new WaitForEndOfFrame();


        // Canvas child 2 is the versus screen; its children 3 and 4 hold the player and opponent
        // name texts.
        Transform VSS = GameObject.Find("Canvas").transform.GetChild(2);

        //Move Player Blade next to VS Screen
        Transform t = mWork.SelectedBlade.GetChild(0);
        // Moves the selected blade model from the workshop under bladePos, keeping it inactive
        // while its transform changes and its spin animation is stopped.
        t.parent = bladePos;
        t.localPosition = Vector3.zero;
        t.gameObject.SetActive(false);
        t.gameObject.GetComponent<SpinAnimation>().enabled = false;
        t.localEulerAngles = Vector3.zero;
        t.gameObject.SetActive(true);


        // The spirit model is taken from the scene list by the blade's collider index and
        // reparented onto the pin at a fixed scale.
        Transform spirit = spiritList[mWork.mBlades[mWork.select].collider];

        spirit.gameObject.SetActive(true);
        spirit.SetParent(pin);
        spirit.localPosition = Vector3.zero;
        spirit.localScale = new Vector3(0.68f, 0.68f, 0.68f);

        t.gameObject.GetComponent<SpinAnimation>().rotationSpeed = new Vector3(0, 600, 0f);
        GameObject.Find("Canvas").transform.GetChild(2).gameObject.SetActive(true);

        // Hides Canvas child 1 while the versus screen shows.
        GameObject.Find("Canvas").transform.GetChild(1).gameObject.SetActive(false);

        bladePos.localEulerAngles = new Vector3(-45, 0, 0);
     
        VSS.GetChild(3).GetComponent<Text>().text = mWork.mBlades[mWork.select].name;

        //Move AI Blade next to VS Screen
        int arena = Mathf.Clamp(PlayerPrefs.GetInt("Arena"),0,7);
        // The opponent is built from the EnemyList on the main camera, so that component must be
        // present there.
        t = GameManager.instance.CreateBladeDummy(Camera.main.GetComponent<EnemyList>().mEnemyBlades[arena],blade2Pos);
        t.gameObject.SetActive(false);
        t.localScale = new Vector3(8.0f, 8.0f, 8.0f);
        t.localEulerAngles = Vector3.zero;
        t.localEulerAngles = new Vector3(-30,15,0);
        t.gameObject.SetActive(true);

        VSS.GetChild(4).GetComponent<Text>().text = Camera.main.GetComponent<EnemyList>().mEnemyBlades[arena].name;

        Transform spirit2 = spiritListB[Camera.main.GetComponent<EnemyList>().mEnemyBlades[arena].collider];

        spirit2.gameObject.SetActive(true);
        spirit2.SetParent(pinb);
        spirit2.localPosition = Vector3.zero;
        spirit2.localScale = new Vector3(0.68f, 0.68f, 0.68f);


        VSS.gameObject.SetActive(true);

        yield return new WaitForEndOfFrame();

        // "Black" is removed one frame after the versus screen is activated, so the screen is
        // already drawn when the cover goes.
        GameObject.Find("Canvas").transform.Find("Black").gameObject.SetActive(false);

        // The versus screen stays up for 4 seconds before the fight scene loads.
        yield return new WaitForSeconds(4.0f);

        SceneManager.LoadScene(1);


    }

    private IEnumerator VSScreenT()
    {

        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        Transform VSS = GameObject.Find("Canvas").transform.GetChild(2);

  
        // Both tournament blades are new dummies built from GameManager.mBlades instead of being
        // moved from the workshop.
        Transform t = GameManager.instance.CreateBladeDummy(GameManager.instance.mBlades[0], bladePos);
        t.gameObject.SetActive(false);
        t.localScale = new Vector3(8.0f, 8.0f, 8.0f);
        t.localEulerAngles = Vector3.zero;
        t.localEulerAngles = new Vector3(-30, -15, 0);
        t.gameObject.SetActive(true);


        Transform spirit = spiritList[GameManager.instance.mBlades[0].collider];

        spirit.gameObject.SetActive(true);
        spirit.parent = pin;
        spirit.localPosition = Vector3.zero;
        spirit.localScale = new Vector3(0.68f, 0.68f, 0.68f);

        GameObject.Find("Canvas").transform.GetChild(2).gameObject.SetActive(true);
        VSS.GetChild(3).GetComponent<Text>().text = mWork.mBlades[mWork.select].name;

        //Move AI Blade next to VS Screen

        t = GameManager.instance.CreateBladeDummy(GameManager.instance.mBlades[1], blade2Pos);

        GameObject.Find("Canvas").transform.GetChild(1).gameObject.SetActive(false);

        t.gameObject.SetActive(false);
        // The opponent dummy is scaled to 9.66, against 8 for the player.
        t.localScale = new Vector3(9.66f, 9.66f, 9.66f);
        t.localEulerAngles = Vector3.zero;
        t.localEulerAngles = new Vector3(-30, 15, 0);
        t.gameObject.SetActive(true);

        Transform spirit2 = spiritListB[GameManager.instance.mBlades[1].collider];

        spirit2.gameObject.SetActive(true);
        spirit2.parent = pinb;
        spirit2.localPosition = Vector3.zero;
        spirit2.localScale = new Vector3(0.68f, 0.68f, 0.68f);

        VSS.GetChild(4).GetComponent<Text>().text = GameManager.instance.mBlades[1].name;


        VSS.gameObject.SetActive(true);

        // The tournament versus screen stays up for 2.5 seconds before scene 1 loads.
        yield return new WaitForSeconds(2.5f);

        SceneManager.LoadScene(1);
    }


    public void SetBackButton(int i)
    {

        backState = i;
    }

    /// <summary>
    /// Steps back one panel according to backState and sets the state the new panel needs.
    /// </summary>
    public void BackButton()
    {
        if (backState == 0)
        {
            Canvas.GetChild(0).gameObject.SetActive(true);
            Canvas.GetChild(3).gameObject.SetActive(false);
            backState = -1;
        }
        else if (backState == 1)
        {
            Canvas.GetChild(3).gameObject.SetActive(true);
            Canvas.GetChild(2).gameObject.SetActive(false);
            backState = 0;
        }
        else if(backState == 2)
        {
            // After BladeConfig closes, the state follows the mode: 0 for the arena panel, 3 for
            // the tournament panel.
            Canvas.GetChild(4).GetComponent<BladeConfig>().Back();

            if (GameManager.instance.arenaType == true)
            {
                backState = 0;
            }
            else
            {
                backState = 3;
            }


        }
        else if(backState == 3)
        {
            Canvas.GetChild(0).gameObject.SetActive(true);
            Canvas.GetChild(3).gameObject.SetActive(false);
            backState = -1;
        }
        else if(backState == 4)
        {
            // State 4 ends the tournament through GameManager before showing the main panel.
            CancelTournament();
            Canvas.GetChild(0).gameObject.SetActive(true);
            backState = -1;
        }

    }

}
