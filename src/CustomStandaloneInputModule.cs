/*
 * Exposes the module's stored pointer event data for the right mouse button.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CustomStandaloneInputModule : StandaloneInputModule
{

    public PointerEventData GetPointerData()
    {
        return m_PointerData[kMouseRightId];
    }

}
