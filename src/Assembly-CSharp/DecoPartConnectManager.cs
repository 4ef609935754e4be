/*
 * Each frame, finds the DecoPartConnect object being dragged in moving mode and, when its map id
 * changes or dragging stops, has every direct child's DecoPartConnect recheck its connection
 * against it.
 */
using UnityEngine;

public class DecoPartConnectManager : MonoBehaviour
{
    /// <summary>
    /// Starts at -2, not -1 (the idle marker), so the first idle frame still runs one check.
    /// </summary>
    private int beforeMapId = -2;

    private DecoPartConnect _GetMovingObject()
    {
        if (TouchController.sInstance == null || !TouchController.GetMovingModeFlag())
            return null;
        var mObj = TouchController.sInstance.GetMovingObject();
        if (mObj == null)
            return null;

        return mObj.GetComponent<DecoPartConnect>();
    }

    void Update()
    {
        var mObj = _GetMovingObject();
        if (mObj == null)
        {
            // A single check with null runs when dragging ends; later idle frames skip it.
            if (beforeMapId != -1)
                AllDecoPartCheck();
            beforeMapId = -1;
            return;
        }

        var mapId = mObj.objManager.m_MapId;
        if (mapId == beforeMapId)
            return;

        beforeMapId = mapId;

        AllDecoPartCheck();
    }

    public void AllDecoPartCheck()
    {
        var mObj = _GetMovingObject();

        foreach (Transform child in transform)
        {
            var decoConnect = child.GetComponent<DecoPartConnect>();
            if (decoConnect == null)
                continue;

            decoConnect.CheckConnect(mObj);
        }
    }
}
