/*
 * Runs the blade selection screen. Start builds the blade at index select and fills the victory
 * counters, and SwitchBlade steps select with wrap-around and rebuilds. SetUpBlade hides the
 * previous parts, activates and nests the chosen parts, then updates the stat bars and either
 * enables the fight button or opens the purchase popup. Buy charges the price from BladePrice
 * through GameManager and saves ownership.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class BladeWorkshop : MonoBehaviour
{
    public Transform[] mBody;
    public Transform[] mSpinner;
    public Transform[] mCollider;
    public Transform[] Element;

    public Blade[] mBlades;
    public Transform SelectedBlade;
    public Transform InfoBar;
    public Text mTitle;
    public Text mMoney;

    public Transform body;
    public Transform spinner;
    public Transform element;
    public Transform spirit;
    public Transform colliderBlade;

    public Transform statList;
    public Button StartFight;

    public int select;

    public void Start()
    {
        SetUpBlade(mBlades[select]);
        SetInfoBar();
    }

    /// <summary>
    /// Wrapping only covers single steps: with 6 blades, 5+1 gives 6 and wraps to 0, and 0-1 gives
    /// -1 and wraps to 5.
    /// </summary>
    public void SwitchBlade(int i)
    {
        select += i;
        if (select == mBlades.Length)
        {
            select = 0;
        }
        else if (select == -1)
        {
            select = mBlades.Length - 1;
        }

        SetUpBlade(mBlades[select]);
    }

    public void SetUpBlade(Blade b)
    {
        // The spin is stopped and its rotation zeroed so the parts are reparented onto an
        // unrotated pivot; the spin is turned back on once assembly is done.
        SelectedBlade.GetChild(0).GetComponent<SpinAnimation>().enabled = false;
        SelectedBlade.GetChild(0).localEulerAngles = Vector3.zero;

        // The previous parts are hidden and detached, except on a first call where nothing has
        // been assigned yet.
        if (body != null)
        {
            body.gameObject.SetActive(false);
            body.parent = null;
            colliderBlade.gameObject.SetActive(false);
            colliderBlade.parent = null;
            spinner.gameObject.SetActive(false);
            spinner.parent = null;
            element.gameObject.SetActive(false);
            spirit.parent = null;
            spirit.gameObject.SetActive(false);
        }

        body = mBody[b.body];
        body.gameObject.SetActive(true);

        spinner = mSpinner[b.spinner];
        spinner.gameObject.SetActive(true);

        colliderBlade = mCollider[b.collider];
        colliderBlade.gameObject.SetActive(true);

        // The element is picked by the collider index, not by a separate field.
        element = Element[b.collider];


        // The parts form a chain where each one hangs under child 0 of the one before: body,
        // spinner, collider, element.
        body.transform.parent = SelectedBlade.GetChild(0);
        body.transform.localPosition = new Vector3(0, 0.72f, 0);

        spinner.parent = body.GetChild(0);
        spinner.localPosition = Vector3.zero;

        colliderBlade.parent = spinner.GetChild(0);
        colliderBlade.localPosition = Vector3.zero;

        element.gameObject.SetActive(true);
        element.parent = colliderBlade.GetChild(0);
        element.localPosition = Vector3.zero;

        // Needs an object named "Canvas" carrying MainMenu; the spirit is also indexed by the
        // collider and placed under child 4 of the selected blade's grandparent.
        spirit = GameObject.Find("Canvas").GetComponent<MainMenu>().spiritList[b.collider];
        spirit.gameObject.SetActive(true);
        spirit.parent = SelectedBlade.parent.parent.GetChild(4);
        spirit.localPosition = Vector3.zero;
        spirit.localScale = new Vector3(0.26f, 0.26f, 0.26f);


        SelectedBlade.GetChild(0).localScale = Vector3.one;

        mTitle.text = b.name;

        SelectedBlade.GetChild(0).GetComponent<SpinAnimation>().enabled = true;
        GetStats(body, colliderBlade, spinner);

        // A purchased value of 1 means owned; any other value keeps the fight button off and shows
        // the popup at child 9.
        if (b.purchased == 1)
        {
            StartFight.interactable = true;
            transform.GetChild(9).gameObject.SetActive(false);
        }
        else
        {
            StartFight.interactable = false;

            PurchasePopUpConfig(transform.GetChild(9).gameObject);
        }
    }

    /// <summary>
    /// Each stat starts at 1, adds the three parts' values and is divided by 10 for the bar fill,
    /// clamped to 0..1. For example, attack values 2, 3 and 1 give 7, so the fill is 0.7. The
    /// statList children are, in order, attack, stamina, defense, weight and burst.
    /// </summary>
    void GetStats(Transform body, Transform colliderBlade, Transform spinner)
    {
        float at = 1f;
        float st = 1f;
        float de = 1f;
        float we = 1f;
        float bu = 1f;

        PartStats p = body.GetComponent<PartStats>();
        at += p.Attack;
        st += p.Stamina;
        de += p.Defense;
        we += p.Weight;
        bu += p.Burst;

        p = colliderBlade.GetComponent<PartStats>();
        at += p.Attack;
        st += p.Stamina;
        de += p.Defense;
        we += p.Weight;
        bu += p.Burst;

        p = spinner.GetComponent<PartStats>();
        at += p.Attack;
        st += p.Stamina;
        de += p.Defense;
        we += p.Weight;
        bu += p.Burst;

        statList.GetChild(0).GetComponent<Image>().fillAmount = Mathf.Clamp(at / 10, 0, 1);
        statList.GetChild(1).GetComponent<Image>().fillAmount = Mathf.Clamp(st / 10, 0, 1);
        statList.GetChild(2).GetComponent<Image>().fillAmount = Mathf.Clamp(de / 10, 0, 1);
        statList.GetChild(3).GetComponent<Image>().fillAmount = Mathf.Clamp(we / 10, 0, 1);
        statList.GetChild(4).GetComponent<Image>().fillAmount = Mathf.Clamp(bu / 10, 0, 1);
    }

    public void Buy(GameObject g)
    {
        int BP = BladePrice(select);

        // Money must be strictly above the price, so holding exactly the price shows the message
        // instead.
        if (GameManager.instance.money > BP)
        {
            g.SetActive(false);
            GameManager.instance.ChangeMoney(-BP);
            mBlades[select].purchased = 1;
            GameManager.instance.SaveBladevalues(mBlades[select], select);
            StartFight.interactable = true;
        }
        else
        {
            //Affichage pas assez d'argent
            StartCoroutine(ShowNoMoneyMessage(g.transform));
        }
    }

    public void SetInfoBar()
    {
        // PlayerPrefs.GetInt returns 0 for a missing key, so a fresh install shows 0 victories.
        InfoBar.GetChild(1).GetComponent<Text>().text = PlayerPrefs.GetInt("ArenaVictory").ToString();
        InfoBar.GetChild(0).GetComponent<Text>().text = PlayerPrefs.GetInt("TourVictory").ToString();
    }

    /// <summary>
    /// Shows child 2 of the popup for two seconds, then hides it again.
    /// </summary>
    IEnumerator ShowNoMoneyMessage(Transform t)
    {
        t.GetChild(2).gameObject.SetActive(true);
        yield return new WaitForSeconds(2f);
        t.GetChild(2).gameObject.SetActive(false);
    }

    public void PurchasePopUpConfig(GameObject g)
    {
        g.transform.GetChild(1).GetComponent<Text>().text = "You want to purchase the " + mBlades[select].name + " for " + BladePrice(select) + " ?";
        g.SetActive(true);
    }

    /// <summary>
    /// Indices 1 to 5 cost 2000 to 6000 in steps of 1000. Any other index, including 0, returns
    /// 3000.
    /// </summary>
    int BladePrice(int i)
    {
        if (i == 1)
        {
            return 2000;
        }
        else if (i == 2)
        {
            return 3000;
        }
        else if (i == 3)
        {
            return 4000;
        }
        else if (i == 4)
        {
            return 5000;
        }
        else if (i == 5)
        {
            return 6000;
        }
        else
        {
            return 3000;
        }
    }
}
