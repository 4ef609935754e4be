/*
 * Waters the fields that FieldManager.GetGrowingField returns for an item. Routine picks the
 * nearest field in a working list that is still GROWING, walks or runs to it, waters it and drops
 * it from the list. When the list runs dry, it is refilled from the full set and another pass
 * begins. The same set feeds _IsCompleted, which the constructor registers as an interrupt so
 * GladAndQuitRoutine can take over once the set is empty.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class CharacterState_Farming : CharacterStateBase
{
    private ItemList                targetItem;
    private FieldManager            currentTargetField;
    private HashSet<FieldManager>   fieldSet;

    public CharacterState_Farming(Character chara, CharacterAnimeManager anime)
        : base(chara, anime, CharacterState.Farming, CharacterStateType.Work)
    {
        RegisterInterrupt(_IsCompleted, GladAndQuitRoutine);
    }

    /// <summary>
    /// Shared read-only offsets handed to every approach move.
    /// </summary>
    private static readonly Vector2Int[] moveOffset = new Vector2Int[] { new Vector2Int(0, 0), new Vector2Int(1, 1) };

    public override IEnumerator Routine(System.Object param, bool resumed)
    {
        targetItem = (ItemList)param;
        currentTargetField = null;
        fieldSet = FieldManager.GetGrowingField(targetItem);
        List<FieldManager> nonWateredField = new List<FieldManager>(fieldSet);

        // On resume, the character is placed next to a random field at one of four offsets (x ±1,
        // y 1.5 or 0.5), or at map id 194 when the set is empty.
        if (resumed)
        {
            if (fieldSet.Count > 0)
            {
                var fields = new FieldManager[fieldSet.Count];
                fieldSet.CopyTo(fields);

                var basePos = fields[UnityEngine.Random.Range(0, fields.Length)].transform.localPosition;
                float[] xs = new float[] { -1f,  1f, 1f, -1f };
                float[] ys = new float[] {  1.5f, 1.5f, 0.5f, 0.5f };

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
            currentTargetField = null;
            float nearFieldDistance = float.MaxValue;

            Vector3 pos = GetPosition();
            int nearFieldIndex = -1;

            // Entries that are no longer GROWING are removed in place; i-- keeps the index on the
            // element that shifts into the freed slot.
            for(int i = 0; i < nonWateredField.Count; i++)
            {
                FieldManager field = nonWateredField[i];
                if(field.m_State != FieldManager.FieldState.GROWING)
                {
                    nonWateredField.RemoveAt(i--);
                    continue;
                }
                // Distance is the smaller squared distance between the field and the character
                // position shifted by (-2, 1) or (2, 1), so a field on either side counts as near.
                var distance = Mathf.Min((pos + new Vector3(-2f, 1f) - field.transform.localPosition).sqrMagnitude,
                        (pos + new Vector3(2f, 1f) - field.transform.localPosition).sqrMagnitude);
                if(nearFieldDistance > distance)
                {
                    nearFieldIndex = i;
                    nearFieldDistance = distance;
                    currentTargetField = field;
                }
            }

            // The chosen field leaves the list, so the next pick in this pass goes to another
            // field.
            if(nearFieldIndex >= 0)
            {
                nonWateredField.RemoveAt(nearFieldIndex);
            }

            // An empty working list ends the routine only if the full set is also empty; otherwise
            // every field in the set is queued again.
            if(currentTargetField == null)
            {
                if(fieldSet.Count == 0)
                {
                    break;
                }
                nonWateredField.Clear();
                nonWateredField.AddRange(fieldSet);
                continue;
            }

            var objManager = currentTargetField.GetComponent<ObjectManager>();
            RegisterMoveTarget(objManager);

            // This is a squared distance, so the character runs when it is farther than 10 units
            // and walks when it is closer.
            if (nearFieldDistance > 100)
            {
                GotoRunning(objManager, moveOffset, false);
            }
            else
            {
                GotoWalk(objManager, moveOffset);
            }

            yield return null;

            if (currentTargetField.m_State == FieldManager.FieldState.GROWING)
            {
                RunAsyncAndBlockedResume(Watering(currentTargetField));
                yield return null;
            }

            UnregisterMoveTarget();

            // With only one field in the set and that field still growing, the character crosses
            // over the top to the other side, waters again, and crosses back. For example, with
            // the field at x 0 and the character at x 2, it goes via (0,2) to (-2,1), waters, then
            // goes via (0,2) to (2,1).
            if (currentTargetField.m_State == FieldManager.FieldState.GROWING && fieldSet.Count == 1)
            {
                var basePosition = currentTargetField.transform.localPosition;
                var up = basePosition + new Vector3(0f, 2f);
                var opposite = basePosition.x < GetPosition().x ? new Vector3(-2f, 1f) : new Vector3(2f, 1f);

                GotoWalkLiner(new Vector3[] { up, basePosition + opposite });
                yield return null;

                RunAsyncAndBlockedResume(Watering(currentTargetField));
                yield return null;

                opposite.x = -opposite.x;
                GotoWalkLiner(new Vector3[] { up, basePosition + opposite });
                yield return null;
            }
        }
    }

    /// <summary>
    /// Returns false until Routine has built the set, so the interrupt cannot fire before work
    /// starts.
    /// </summary>
    private bool _IsCompleted()
    {
        if (fieldSet == null) return false;
        return fieldSet.Count <= 0;
    }

}
