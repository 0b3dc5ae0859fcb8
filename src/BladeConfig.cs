using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// Stat values of one part. A blade's totals are the sum over its body, middle and spinner.
/// </summary>
[Serializable]
public class PartStats : MonoBehaviour
{
    public int Attack;
    public int Stamina;
    public int Defense;
    public int Weight;
    public int Burst;
}

/// <summary>
/// Workshop customisation panel. It previews body and spinner choices and writes them to the
/// selected blade only in Save.
/// </summary>
public class BladeConfig : MonoBehaviour
{
    public BladeWorkshop mWorkshop;

    public Transform mBodySelector;
    public Transform mSpinnerSelector;

    public Transform mSelectedBlade;

    public Transform statList;

    public Button SaveButton;


    private int selectedSpinner;
    private int selectedBody;

    public Text mTitle;

    //these are used to manage the stats
    private PartStats lastPart;

    public PartStats originalPart;
    public PartStats originalSpinner;
    public PartStats originalBody;


    /// <summary>
    /// Sets the blade and updates the values of the text showing the stats
    /// </summary>
    /// <param name="g">The panel of the custom workshop</param>
    public void Setup(GameObject g)
    {
        // Stops the spin and zeroes the rotation so the parts are shown at a fixed angle.
        mWorkshop.SelectedBlade.GetChild(0).GetComponent<SpinAnimation>().enabled = false;
        mWorkshop.SelectedBlade.GetChild(0).localEulerAngles = Vector3.zero;

        g.SetActive(false);
        gameObject.SetActive(true);
        // Starts from the blade's saved part indices.
        selectedSpinner = mWorkshop.mBlades[mWorkshop.select].spinner;
        selectedBody = mWorkshop.mBlades[mWorkshop.select].body;
        // These Show calls use the default false, so no stats are altered before GetStats records
        // the originals. GetStats must run after them because it reads child 0 of each selector.
        ShowBlade();
        ShowSpinner();
        ShowBody();
        mTitle.text = mWorkshop.mTitle.text;

        GetStats();
    }

    /// <summary>
    /// Returns to the selection menu, moving all the pieces to their original place.
    /// </summary>
    public void Back()
    {

        // Leaves without saving: the rotations are reset and the blade is rebuilt from its stored
        // body and spinner.
        mWorkshop.gameObject.SetActive(true);

        mSelectedBlade.localEulerAngles = Vector3.zero;
        mSpinnerSelector.localEulerAngles = Vector3.zero;
        mBodySelector.localEulerAngles = Vector3.zero;
        mWorkshop.SetUpBlade(mWorkshop.mBlades[mWorkshop.select]);

        // The preview bars are hidden as in Save, so none is left over for the next visit.
        foreach (Transform t in statList.GetChild(0))
        {
            t.gameObject.SetActive(false);
        }
        foreach (Transform t in statList.GetChild(1))
        {
            t.gameObject.SetActive(false);
        }
        gameObject.SetActive(false);

    }

    /// <summary>
    /// show the blade pointi
    /// </summary>
    private void ShowBlade()
    {
        // Re-parents the workshop's collider blade under the preview and centres it.
        mWorkshop.colliderBlade.parent = mSelectedBlade;
        mWorkshop.colliderBlade.localPosition = Vector3.zero;
        mSelectedBlade.localEulerAngles = new Vector3(-90, 0, 0);
    }

	//method is called when a arrow button is pressed (left or right)
    public void ChangeSpinner(int i)
    {
        // lastPart keeps the part shown before ShowSpinner replaces child 0.
        lastPart = mSpinnerSelector.GetChild(0).GetComponent<PartStats>();
        mSpinnerSelector.localEulerAngles = Vector3.zero;
        selectedSpinner += i;//clockwise or anticlo
        // Wraps the index around for steps of ±1. With 5 blades, 4+1 gives 0 and 0-1 gives 4. The
        // bound is mBlades.Length, so mSpinner needs at least that many entries.
        if (selectedSpinner == mWorkshop.mBlades.Length)
        {
            selectedSpinner = 0;
        }
        else if (selectedSpinner == -1)
        {
            selectedSpinner = mWorkshop.mBlades.Length - 1;
        }
        ShowSpinner(true);
    }

    /// <summary>
    /// Places the corresponding spinner displayed on the workshop panel and activates it.
    /// Also decides if while purchasing, the spinner and body, when chosen, will activate the purchase button or deactivates it.
    /// </summary>
    /// <param name="b">Used on enter to show the spinner, then calls the method again to modify the stats.</param>
    private void ShowSpinner(bool b = false)
    {
        // The previous part is hidden and detached first. Otherwise GetChild(0) would still return
        // it instead of the newly placed part.
        if (mSpinnerSelector.childCount > 0)//I have to check this as it will erase it if it did not put it back
        {
            mSpinnerSelector.GetChild(0).gameObject.SetActive(false);
            mSpinnerSelector.GetChild(0).parent = null;
        }
        mWorkshop.mSpinner[selectedSpinner].parent = mSpinnerSelector;
        mWorkshop.mSpinner[selectedSpinner].localPosition = Vector3.zero;
        mWorkshop.mSpinner[selectedSpinner].gameObject.SetActive(true);
        mSpinnerSelector.localEulerAngles = new Vector3(-75, 0, 0);
        // Purchase state for both parts is read from mBlades at the body and spinner indices.
        SwitchSave(mWorkshop.mBlades[selectedBody].purchased, mWorkshop.mBlades[selectedSpinner].purchased);

        if (b)
        {//spinner takes long to do (maybe because its larger), so it needs to wait until it actually is set to modify the stats
            // originalSpinner is the part that gets taken out of the totals saved by GetStats.
            AlterStats(mSpinnerSelector.GetChild(0).GetComponent<PartStats>(), originalSpinner);
        }
    }

    /// <summary>
    /// Places the corresponding body displayed on the workshop panel and activates it.
    /// Also decides if while purchasing, the spinner and body, when chosen, will activate the purchase button or deactivates it.
    /// </summary>
    /// <param name="b">Used on enter to show the body, then calls the method again to modify the stats.</param>
    private void ShowBody(bool b = false)
    {
		if(mBodySelector.childCount > 0)
		{
			mBodySelector.GetChild(0).gameObject.SetActive(false);
			mBodySelector.GetChild(0).parent = null;
		}
        mWorkshop.mBody[selectedBody].parent = mBodySelector;
        mWorkshop.mBody[selectedBody].localPosition = Vector3.zero;
        mWorkshop.mBody[selectedBody].gameObject.SetActive(true);
        mBodySelector.localEulerAngles = new Vector3(-60, 0, 0);
        SwitchSave(mWorkshop.mBlades[selectedBody].purchased, mWorkshop.mBlades[selectedSpinner].purchased);

        if (b)
        {
            AlterStats(mBodySelector.GetChild(0).GetComponent<PartStats>(), originalBody);
        }
    }

    public void ChangeBody(int i)
    {
        lastPart = mBodySelector.GetChild(0).GetComponent<PartStats>();
        mBodySelector.localEulerAngles = Vector3.zero;
        selectedBody += i;
        if (selectedBody == mWorkshop.mBlades.Length)
        {
            selectedBody = 0;
        }
        else if (selectedBody == -1)
        {
            selectedBody = mWorkshop.mBlades.Length - 1;
        }
        ShowBody(true);
    }

    /// <summary>
    /// Commits the choice, rebuilds the blade, hides all preview bars and persists through
    /// GameManager.SaveBladevalues.
    /// </summary>
    public void Save()
    {
        mSelectedBlade.localEulerAngles = Vector3.zero;
        mSpinnerSelector.localEulerAngles = Vector3.zero;
        mBodySelector.localEulerAngles = Vector3.zero;

        mWorkshop.mBlades[mWorkshop.select].body = selectedBody;
        mWorkshop.mBlades[mWorkshop.select].spinner = selectedSpinner;
        mWorkshop.SetUpBlade(mWorkshop.mBlades[mWorkshop.select]);

		// statList children 0 and 1 hold the preview bars. Child 2 holds the main bars.
		foreach (Transform t in statList.GetChild(0))
		{
			t.gameObject.SetActive(false);
		}
		foreach (Transform t in statList.GetChild(1))
		{
			t.gameObject.SetActive(false);
		}
        gameObject.SetActive(false);
        mWorkshop.gameObject.SetActive(true);

        GameManager.instance.SaveBladevalues(mWorkshop.mBlades[mWorkshop.select],mWorkshop.select);
    }

    /// <summary>
    /// Gets the stats of all the individual parts of a blade when you enter the custom menu
    /// </summary>
    private void GetStats()
    {
        Transform t0 = mSpinnerSelector.GetChild(0);
        Transform t1 = mBodySelector.GetChild(0);
        Transform t2 = mSelectedBlade.GetChild(0);
        // Each stat starts at 1 before the three parts are added. For example, attack 2 + 3 + 1
        // plus 1 gives 7.
        float attack = 1, stamina = 1, defense = 1, weight = 1, burst = 1;
        //Get the body and apply the values
		PartStats temp = t1.GetComponent<PartStats>();
		// originalBody and originalSpinner stay as the baseline that AlterStats subtracts from.
		originalBody = temp;
        attack += temp.Attack;
        stamina += temp.Stamina;
        defense += temp.Defense;
        weight += temp.Weight;
        burst += temp.Burst;
        //Now add the middle
		temp = t2.GetComponent<PartStats>();
        attack += temp.Attack;
        stamina += temp.Stamina;
        defense += temp.Defense;
        weight += temp.Weight;
        burst += temp.Burst;
        //Now the spinner
		temp = t0.GetComponent<PartStats>();
		originalSpinner = temp;
        attack += temp.Attack;
        stamina += temp.Stamina;
        defense += temp.Defense;
        weight += temp.Weight;
        burst += temp.Burst;
        //Now set the stats to the panel
        originalPart.Attack = (int)attack;
        originalPart.Stamina = (int)stamina;
        originalPart.Defense = (int)defense;
        originalPart.Weight = (int)weight;
        originalPart.Burst = (int)burst;
        Debug.Log(attack + "   " + stamina + "   " + defense + "   " + weight + "   " + burst);
		// Bars fill to stat / 10, clamped, so 7 fills 0.7 and anything at or above 10 is full.
		statList.GetChild(2).GetChild(0).GetComponent<Image>().fillAmount =  Mathf.Clamp(attack / 10, 0f, 1f);
        statList.GetChild(2).GetChild(1).GetComponent<Image>().fillAmount = Mathf.Clamp(stamina / 10, 0f, 1f);
        statList.GetChild(2).GetChild(2).GetComponent<Image>().fillAmount = Mathf.Clamp(defense / 10, 0f, 1f);
        statList.GetChild(2).GetChild(3).GetComponent<Image>().fillAmount = Mathf.Clamp(weight / 10, 0f, 1f);
        statList.GetChild(2).GetChild(4).GetComponent<Image>().fillAmount = Mathf.Clamp(burst / 10, 0f, 1f);
    }

    /// <summary>
    /// Modify the stats displayed depending if they are increased or decreased. Stats values depend on this method.
    /// </summary>
    /// <param name="pt">The current piece selected with the arrows. The totals read it from its selector, beside the other selector's piece.</param>
    /// <param name="oldPart">The original of that piece. The totals take it out together with the other original.</param>
    private void AlterStats(PartStats pt, PartStats oldPart)
    {
        // The previewed total is the saved total with the original body and spinner swapped for
        // the ones shown now, so an earlier change of the other part stays in it. For example,
        // total 7, original spinner attack 2 and new attack 4 give 9. The direction compares the
        // previewed total with the saved one.
        PartStats body = mBodySelector.GetChild(0).GetComponent<PartStats>();
        PartStats spinner = mSpinnerSelector.GetChild(0).GetComponent<PartStats>();
        int attack = originalPart.Attack - originalBody.Attack - originalSpinner.Attack + body.Attack + spinner.Attack;
        int stamina = originalPart.Stamina - originalBody.Stamina - originalSpinner.Stamina + body.Stamina + spinner.Stamina;
        int defense = originalPart.Defense - originalBody.Defense - originalSpinner.Defense + body.Defense + spinner.Defense;
        int weight = originalPart.Weight - originalBody.Weight - originalSpinner.Weight + body.Weight + spinner.Weight;
        int burst = originalPart.Burst - originalBody.Burst - originalSpinner.Burst + body.Burst + spinner.Burst;
        if (originalPart.Attack > attack)
        {
            IncreaseOrDecrease(true, originalPart.Attack, attack, 0);
        }
        else
        {
            IncreaseOrDecrease(false, originalPart.Attack, attack, 0);
        }
        if (originalPart.Stamina > stamina)
        {
            IncreaseOrDecrease(true, originalPart.Stamina, stamina, 1);
        }
        else
        {
            IncreaseOrDecrease(false, originalPart.Stamina, stamina, 1);
        }
        if (originalPart.Defense > defense)
        {
            IncreaseOrDecrease(true, originalPart.Defense, defense, 2);
        }
        else
        {
            IncreaseOrDecrease(false, originalPart.Defense, defense, 2);
        }
        if (originalPart.Weight > weight)
        {
            IncreaseOrDecrease(true, originalPart.Weight, weight, 3);
        }
        else
        {
            IncreaseOrDecrease(false, originalPart.Weight, weight, 3);
        }
        if (originalPart.Burst > burst)
        {
            IncreaseOrDecrease(true, originalPart.Burst, burst, 4);
        }
        else
        {
            IncreaseOrDecrease(false, originalPart.Burst, burst, 4);
        }
    }

    /// <summary>
    /// Used to show the stats, if they are increased, it does a preview in green showing the hypothetic stat
    /// </summary>
    /// <param name="decreased">Is the stat decreased?</param>
    /// <param name="original">The original value of the stat</param>
    /// <param name="value">The modified value of the stat.</param>
    /// <param name="bar">The index of the stat depending on attack, stamina, defense, weight, burst</param>
    private void IncreaseOrDecrease(bool decreased, float original, float value, int bar)
    {   
	Debug.Log(original + "   " + value + "    " + decreased);
        // When decreased, the main bar moves to the new value and child 1 shows the original
        // behind it. Otherwise the main bar keeps the original and child 0 shows the new value.
        // Only one of children 0 and 1 is visible per stat.
        if (decreased)
        {
			statList.GetChild(2).GetChild(bar).GetComponent<Image>().fillAmount = Mathf.Clamp(value / 10, 0f, 1f);
            statList.GetChild(1).GetChild(bar).GetComponent<Image>().fillAmount = Mathf.Clamp(original / 10, 0f, 1f);
            statList.GetChild(1).GetChild(bar).gameObject.SetActive(true);
            statList.GetChild(0).GetChild(bar).gameObject.SetActive(false);
        }
        else
        {
			statList.GetChild(2).GetChild(bar).GetComponent<Image>().fillAmount = Mathf.Clamp(original / 10, 0f, 1f);
			statList.GetChild(0).GetChild(bar).GetComponent<Image>().fillAmount = Mathf.Clamp(value / 10, 0f, 1f);
            statList.GetChild(1).GetChild(bar).gameObject.SetActive(false);
            statList.GetChild(0).GetChild(bar).gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Enables the save button only when both the selected body and the selected spinner are purchased
    /// </summary>
    /// <param name="bodyPurchased">Value of the purchased body, it will be obligatory 1.</param>
    /// <param name="spinnerPurchased">Value of the purchased spinner, it will be obligatory 1</param>
    private void SwitchSave(int bodyPurchased, int spinnerPurchased)
    {
        // A purchased value of exactly 1 counts as bought. Any other value disables saving.
        if (bodyPurchased == 1 && spinnerPurchased == 1)
        {
            SaveButton.interactable = true;
        }
        else
        {
            SaveButton.interactable = false;
        }
    }
}
