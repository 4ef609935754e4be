/*
 * Waters the flower beds that FlowerBedManager.GetGrowingField returns for an item. Routine
 * repeatedly takes the nearest bed in a working list whose grow state is still GROWING, approaches
 * it, waters it and removes it from the list. When the list empties, it is refilled from the full
 * set for another pass. _IsCompleted reads the same set, and the constructor registers it as an
 * interrupt so GladAndQuitRoutine runs once the set is empty.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class CharacterState_FlowerBedGrow : CharacterStateBase
{
    private ItemList                m_TargetItem;
    private FlowerBedManager        m_CurrentTargetField;
    private HashSet<FlowerBedManager>   m_FieldSet;

    public CharacterState_FlowerBedGrow(Character chara, CharacterAnimeManager anime)
        : base(chara, anime, CharacterState.FlowerBedGrow, CharacterStateType.Work)
    {
        RegisterInterrupt(_IsCompleted, GladAndQuitRoutine);
    }

    /// <summary>
    /// Read-only offsets shared by every approach move.
    /// </summary>
    private static readonly Vector2Int[] moveOffset = new Vector2Int[] { new Vector2Int(0, 0), new Vector2Int(1, 1) };

    public override IEnumerator Routine(System.Object param, bool resumed)
    {
        m_TargetItem = (ItemList)param;
        m_CurrentTargetField = null;
        m_FieldSet = FlowerBedManager.GetGrowingField(m_TargetItem);
        List<FlowerBedManager> nonWateredField = new List<FlowerBedManager>(m_FieldSet);

        // A resumed run starts beside a random bed at one of four offsets (x ±1, y 1.5 or 0.5), or
        // at map id 194 if no bed is in the set.
        if (resumed)
        {
            if (m_FieldSet.Count > 0)
            {
                var fields = new FlowerBedManager[m_FieldSet.Count];
                m_FieldSet.CopyTo(fields);

                var basePos = fields[UnityEngine.Random.Range(0, fields.Length)].transform.localPosition;
                float[] xs = new float[] { -1f, 1f, 1f, -1f };
                float[] ys = new float[] { 1.5f, 1.5f, 0.5f, 0.5f };

                var offset = UnityEngine.Random.Range(0, xs.Length);

                SetNormalizePosition(basePos + new Vector3(xs[offset], ys[offset]));
            }
            else
            {
                SetPosition(GetPositionByMapId(194));
            }
        }

        while (true)
        {
            m_CurrentTargetField = null;
            float nearFieldDistance = float.MaxValue;

            Vector3 pos = GetPosition();
            int nearFieldIndex = -1;

            // Beds that stopped growing are dropped in place, and i-- revisits the slot the next
            // element shifts into.
            for (int i = 0; i < nonWateredField.Count; i++)
            {
                FlowerBedManager field = nonWateredField[i];
                if (field.m_GrowState != FlowerBedManager.GrowState.GROWING)
                {
                    nonWateredField.RemoveAt(i--);
                    continue;
                }
                // Measures the smaller squared distance from the bed to the character position
                // shifted by (-2, 1) or (2, 1), so either side of the bed counts.
                var distance = Mathf.Min((pos + new Vector3(-2f, 1f) - field.transform.localPosition).sqrMagnitude,
                        (pos + new Vector3(2f, 1f) - field.transform.localPosition).sqrMagnitude);
                if (nearFieldDistance > distance)
                {
                    nearFieldIndex = i;
                    nearFieldDistance = distance;
                    m_CurrentTargetField = field;
                }
            }

            // Removing the pick means the rest of this pass goes to other beds.
            if (nearFieldIndex >= 0)
            {
                nonWateredField.RemoveAt(nearFieldIndex);
            }

            // The routine ends only when the full set is empty; otherwise every bed in it is
            // queued again for another pass.
            if (m_CurrentTargetField == null)
            {
                if (m_FieldSet.Count == 0)
                {
                    break;
                }
                nonWateredField.Clear();
                nonWateredField.AddRange(m_FieldSet);
                continue;
            }

            var objManager = m_CurrentTargetField.GetComponent<ObjectManager>();
            RegisterMoveTarget(objManager);

            // Squared distance over 100 means more than 10 units away, so the character runs;
            // closer than that, it walks.
            if (nearFieldDistance > 100)
            {
                GotoRunning(objManager, moveOffset, false);
            }
            else
            {
                GotoWalk(objManager, moveOffset);
            }

            yield return null;

            if (m_CurrentTargetField.m_GrowState == FlowerBedManager.GrowState.GROWING)
            {
                RunAsyncAndBlockedResume(Watering(m_CurrentTargetField));
                yield return null;
            }

            UnregisterMoveTarget();

            // A lone bed that is still growing is watered a second time from the far side. The
            // character goes over the top, waters, then returns over the top to its original side.
            // For example, with the bed at x 0 and the character at x -3, it goes via (0,2) to
            // (2,1), then back via (0,2) to (-2,1).
            if (m_CurrentTargetField.m_GrowState == FlowerBedManager.GrowState.GROWING && m_FieldSet.Count == 1)
            {
                var basePosition = m_CurrentTargetField.transform.localPosition;
                var up = basePosition + new Vector3(0f, 2f);
                var opposite = basePosition.x < GetPosition().x ? new Vector3(-2f, 1f) : new Vector3(2f, 1f);

                GotoWalkLiner(new Vector3[] { up, basePosition + opposite });
                yield return null;

                RunAsyncAndBlockedResume(Watering(m_CurrentTargetField));
                yield return null;

                opposite.x = -opposite.x;
                GotoWalkLiner(new Vector3[] { up, basePosition + opposite });
                yield return null;
            }
        }
    }

    /// <summary>
    /// Stays false until Routine has filled the set, so the interrupt cannot trigger early.
    /// </summary>
    private bool _IsCompleted()
    {
        if (m_FieldSet == null) return false;
        return m_FieldSet.Count <= 0;
    }

}
