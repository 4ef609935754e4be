/// <summary>
/// Whenever the gate is moved or turned, it writes its map id and map id + 1 into a 2×2 block of
/// map grid cells: its own cell, the one before it, and the two cells 30 further on. TurnFlag
/// decides which id the cell before and the cell 30 ahead receive.
/// </summary>
public class Woodgate : DecopartsManager {
    protected override void OnChangePosition() {
        _SetObjectId();
    }

    protected override void OnChangeTurn() {
        _SetObjectId();
    }

    private void _SetObjectId() {
        int oid = objManager.m_MapId;
        int XnumOfGrids = 30;
        MapGridController[] mapgrids = MapController.m_MapGrid;
        int iid = oid;
        int oid1 = oid + 1;
        mapgrids[oid].m_ObjectId = iid;
        mapgrids[oid + XnumOfGrids - 1].m_ObjectId = oid1;
        mapgrids[oid - 1].m_ObjectId = objManager.TurnFlag ? oid1 : iid;
        mapgrids[oid + XnumOfGrids].m_ObjectId = objManager.TurnFlag ? iid : oid1;
    }
}
