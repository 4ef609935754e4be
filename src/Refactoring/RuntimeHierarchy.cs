/*
 * Provides an in-game debug inspector. If Property.debugRuntimeHierarchy is off, it destroys its
 * own GameObject in Awake; otherwise it collects every loaded MonoBehaviour subclass plus
 * Transform, sorted by name. OnGUI draws an open toggle and a pause toggle. When open, it also
 * draws a left list of root GameObjects as an expandable tree followed by "[static]" buttons for
 * the collected types. Selecting a component or type lists its fields and properties, read by
 * reflection and converted to strings, in a right panel. Tree open state is kept per GameObject,
 * and _Dump logs the whole tree with component values as JSON.
 */
using UnityEngine;
using System;
using Nyanko;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

public class RuntimeHierarchy : MonoBehaviour
{
    private class TypeCompare : Comparer<Type>
    {
        public override int Compare(Type x, Type y)
        {
            // Compares only the simple Name, so same-named types from different namespaces count
            // as equal and keep no defined order between them.
            return x.Name.CompareTo(y.Name);
        }
    }


    List<Type> monobeheaviour = new List<Type>();

    bool opend;
    Vector2 scroll = Vector2.zero;
    Vector2 selectObjectScroll = Vector2.zero;
    GameObject selectObject;
    Component selectComponent;
    Type selectStaticType;
    Dictionary<GameObject, bool> openedTreeItem = new Dictionary<GameObject, bool>();

    void Awake()
    {
        if (!Property.debugRuntimeHierarchy)
        {
            Destroy(gameObject);
            return;
        }

        foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
        {
            foreach (var type in asm.GetTypes())
            {
                // IsSubclassOf excludes MonoBehaviour itself. Transform is not a MonoBehaviour, so
                // it is added separately below.
                if (!type.IsSubclassOf(typeof(MonoBehaviour)))
                {
                    continue;
                }
                monobeheaviour.Add(type);
            }
        }
        monobeheaviour.Add(typeof(Transform));
        monobeheaviour.Sort(new TypeCompare());
    }

    static GUIStyleState _CreateStyleState(Color color)
    {
        var ret = new GUIStyleState();
        ret.textColor = color;
        return ret;
    }

    /// <summary>
    /// The three selection helpers keep at most one of selectComponent and selectStaticType
    /// non-null.
    /// </summary>
    void _ResetSelect()
    {
        selectStaticType = null;
        selectComponent = null;
    }
    void _SetSelect(Component component)
    {
        selectComponent = component;
        selectStaticType = null;
    }
    void _SetSelect(Type type)
    {
        selectComponent = null;
        selectStaticType = type;
    }


    /// <summary>
    /// Draws one row for gameObj: an indent of nest*20 units, a +/- button only when it has
    /// children, and a name button. If gameObj is the selected object, each of its components is
    /// listed one level deeper. If the row is open, the method recurses into the children with
    /// nest+1; for example, nest 2 indents 40 units and its components 60.
    /// </summary>
    void DumpGameObjectHierarchy(GameObject gameObj, int nest = 0)
    {
        var treeItemWidth = 20;

        GUILayout.BeginHorizontal();

        //インデント
        if (nest != 0)
        {
            GUILayout.Space(nest * treeItemWidth);
        }

        //ツリー開閉ボタン
        var opend1 = false;
        // A GameObject with no entry in openedTreeItem is treated as closed.
        if (!openedTreeItem.TryGetValue(gameObj, out opend1)) { opend1 = false; }
        if (gameObj.transform.childCount > 0)
        {
            if (GUILayout.Button(opend1 ? "-" : "+", GUILayout.Width(20)))
            {
                opend1 ^= true;
                openedTreeItem[gameObj] = opend1;
            }
        }
        //ゲームオブジェクト
        if (GUILayout.Button(gameObj.name))
        {
            // Clicking the already selected object deselects it. Either way, any component or
            // static type selection is cleared.
            selectObject = selectObject == gameObj ? null : gameObj;
            _ResetSelect();
        }

        GUILayout.EndHorizontal();

        //コンポーネント
        if (selectObject == gameObj)
        {
            foreach (var com in _GetComponents(gameObj))
            {
                GUILayout.BeginHorizontal();
                GUILayout.Space((nest + 1) * treeItemWidth);
                if (GUILayout.Button("[" + com.GetType().Name + "]"))
                {
                    _SetSelect(com);
                }
                GUILayout.EndHorizontal();
            }
        }

        //子ゲームオブジェクト
        if (opend1)
        {
            nest++;
            foreach (var go in _GetChildGameObject(gameObj))
            {
                DumpGameObjectHierarchy(go, nest);
            }
        }
    }

    GameObject[] _GetChildGameObject(GameObject gameObj)
    {
        var result = new List<GameObject>();
        foreach (Transform trns in gameObj.transform)
        {
            result.Add(trns.gameObject);
        }
        // Children are ordered by name rather than by sibling order.
        return result.OrderBy(obj => obj.name).ToArray();
    }
    Component[] _GetComponents(GameObject gameObj)
    {
        var result = new List<Component>();
        foreach (var com in gameObj.GetComponents<Component>())
        {
            // GetComponents can return entries that compare equal to null, such as missing
            // scripts; these are dropped.
            if (com == null)
            {
                continue;
            }
            result.Add(com);
        }
        return result.ToArray();
    }

    [Serializable]
    class ValueData
    {
        public string name;
        public string value;
        public ValueData(string name_, string value_) { name = name_; value = value_; }
    }

    /// <summary>
    /// Returns "null" for null. An array is expanded element by element, recursively, as "[i]:
    /// value" on new lines, so int[]{4,7} becomes "\n[0]: 4\n[1]: 7". Other values use ToString. If
    /// anything throws, the text built so far is returned with a fixed label and the exception
    /// message.
    /// </summary>
    string _ValueToString(object obj, string name = null)
    {
        var result = new StringBuilder();
        if (obj == null) return "null";
        try
        {
            var type = obj.GetType();
            if (type.IsArray)
            {
                var array = (System.Array)obj;
                for (int i = 0; i < array.Length; i++)
                {
                    result.AppendLine();
                    result.Append('[');
                    result.Append(i.ToString());
                    result.Append("]: ");
                    result.Append(_ValueToString(array.GetValue(i)));
                }
            }
            else
            {
                result.Append(obj.ToString());
            }
        }
        catch (Exception e)
        {
            return result.ToString() + "アクセス不能 " + e.Message;
        }
        return result.ToString();
    }


    /// <summary>
    /// Lists public and non-public instance fields first, then properties. A field or getter that
    /// throws, or an indexed property called without an index, is reported as "null".
    /// </summary>
    ValueData[] _GetValueData(Component component)
    {
        var result = new List<ValueData>();
        var type = component.GetType();
        var flgs = System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
        foreach (var fi in type.GetFields(flgs))
        {
            object v;
            try { v = fi.GetValue(component); }
            catch (Exception) { v = null; }
            result.Add(new ValueData(fi.Name, _ValueToString(v)));
        }
        foreach (var pi in type.GetProperties(flgs))
        {
            object v;
            try { v = pi.GetValue(component, null); }
            catch (Exception) { v = null; }
            result.Add(new ValueData(pi.Name, _ValueToString(v)));
        }
        return result.ToArray();
    }
    ValueData[] _GetStaticValueData(Type type)
    {
        var result = new List<ValueData>();
        var flgs = System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static;
        foreach (var fi in type.GetFields(flgs))
        {
            object v;
            // For static members the target argument of GetValue is ignored, so passing the Type
            // has no effect on the result.
            try { v = fi.GetValue(type); }
            catch (Exception) { v = null; }
            result.Add(new ValueData(fi.Name, _ValueToString(v)));
        }
        foreach (var pi in type.GetProperties(flgs))
        {
            object v;
            try { v = pi.GetValue(type, null); }
            catch (Exception) { v = null; }
            result.Add(new ValueData(pi.Name, _ValueToString(v)));
        }
        return result.ToArray();
    }

    /// <summary>
    /// Each value becomes a line of the form "name": value. A type with no fields or properties
    /// gets a fixed message instead.
    /// </summary>
    void ShowGameObject(Component component)
    {
        var values = _GetValueData(component);
        if (values.Length > 0)
        {
            foreach (var v in _GetValueData(component))
            {
                var line = "\"" + v.name + "\": " + v.value;
                GUILayout.Label(line);
            }
        }
        else
        {
            GUILayout.Label("値を読み取らない型");
        }
    }
    void ShowStaticGameObject(Type type)
    {
        var values = _GetStaticValueData(type);

        if (values.Length > 0)
        {
            foreach (var v in values)
            {
                var line = "\"" + v.name + "\": " + v.value;
                GUILayout.Label(line);
            }
        }
        else
        {
            GUILayout.Label("値を読み取らない型");
        }
    }


    /// <summary>
    /// FindObjectsOfType returns only active loaded objects, so inactive roots do not appear. This
    /// runs on every OnGUI call.
    /// </summary>
    GameObject[] _GetRootGameObjects()
    {
        return FindObjectsOfType(typeof(GameObject))
            .Cast<GameObject>()
            .Where((obj) => obj.transform.parent == null)
            .OrderBy((obj) => obj.name)
            .ToArray();
    }
    void OnGUI()
    {
        DebugMenu.SetEnabledInput();

        float baseScreenWidth = 320;
        // Maps a virtual coordinate space 320 units high onto the real screen height. For example,
        // a 960-pixel height gives scale 3.
        var scale = (float)Screen.height / baseScreenWidth;
        GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(scale, scale, 1.0f));

        if (GUI.Button(new Rect(0.0f, 0, 20.0f, 20.0f), ""))
        {
            opend ^= true;
            // The InputEnabled counter is raised on open and lowered on close, so each open is
            // paired with one decrement.
            DebugMenu.InputEnabled += opend ? 1 : -1;
        }

        if (!opend)
        {
            return;
        }

        // Any positive time scale, such as 2, becomes 0. Pressing again restores 1, not the
        // earlier value.
        if (GUI.Button(new Rect(20, 0, 20.0f, 20.0f), ""))
        {
            if (Time.timeScale > 0)
            {
                Time.timeScale = 0;
            }
            else
            {
                Time.timeScale = 1;
            }
        }

        var aspect = (float)Camera.main.pixelWidth / (float)Camera.main.pixelHeight;
        // This is the virtual screen width, aspect*320; at 16:9 it is about 568.9. The right panel
        // then gets width - 200, about 368.9, beside the left list's 190.
        var width = (float)Camera.main.pixelWidth / (float)Camera.main.pixelHeight * baseScreenWidth;
        var scrWidth = 200;
        var spaceX = 5;
        Rect areaRect = new Rect(spaceX, 25, baseScreenWidth * aspect - spaceX - spaceX, 290);
        Rect bgRect = new Rect(areaRect.x - spaceX, areaRect.y - spaceX, areaRect.width + spaceX + spaceX, areaRect.height + spaceX + spaceX);
        GUI.Box(bgRect, string.Empty);
        GUI.Box(bgRect, string.Empty);

        GUILayout.BeginArea(areaRect);

        //水平エリア開始
        GUILayout.BeginHorizontal();

        scroll = GUILayout.BeginScrollView(scroll, GUILayout.Width(scrWidth - 10), GUILayout.Height(areaRect.height));
        foreach (var obj in _GetRootGameObjects())
        {
            DumpGameObjectHierarchy(obj);
        }
        foreach (var type in monobeheaviour)
        {
            GUILayout.BeginHorizontal();
            if (GUILayout.Button("[static] " + type.Name))
            {
                _SetSelect(type);
            }
            GUILayout.EndHorizontal();
        }
        GUILayout.EndScrollView();

        if (selectComponent != null || selectStaticType != null)
        {
            selectObjectScroll = GUILayout.BeginScrollView(selectObjectScroll, GUILayout.Width(width - scrWidth), GUILayout.Height(areaRect.height));
            if (selectComponent != null)
            {
                ShowGameObject(selectComponent);
            }
            else
            {
                ShowStaticGameObject(selectStaticType);
            }
            GUILayout.EndScrollView();
        }
        else
        {
            _ResetSelect();
        }

        //水平エリア終了
        GUILayout.EndHorizontal();

        GUILayout.EndArea();
    }

    [Serializable]
    private class ComponentData
    {
        public string name;
        public ValueData[] values;
    }

    [Serializable]
    private class GameObjectData
    {
        public string name;
        public ComponentData[] components;
        public GameObjectData[] childs;
    }

    [Serializable]
    private class DumpData
    {
        public GameObjectData[] rootObjects;
    }

    void _Dump()
    {
        // Serializes every root with all of its descendants and their component values, regardless
        // of which tree rows are open, and writes the JSON to the log.
        Debug.Log(JSONSerializer.Serialize(new DumpData
        {
            rootObjects = Array.ConvertAll(_GetRootGameObjects(), (GameObject obj) => _DumpGameObject(obj))
        }));
    }

    GameObjectData _DumpGameObject(GameObject gameObj)
    {
        return new GameObjectData
        {
            name = gameObj.name,
            components = Array.ConvertAll(_GetComponents(gameObj), (Component component) => _DumpComponent(component)),
            childs = Array.ConvertAll(_GetChildGameObject(gameObj), (GameObject obj) => _DumpGameObject(obj))
        };
    }
    ComponentData _DumpComponent(Component component)
    {
        return new ComponentData
        {
            name = component.GetType().Name,
            values = _GetValueData(component),
        };
    }
}
