using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The maps panel: its money label and the owned flag of each of the five maps.
/// </summary>
public class MapController : MonoBehaviour
{
    public Text mMoney;
    public int[] purchasedMaps = new int[5];
}
