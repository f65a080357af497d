/*
 * Searches a GameObject hierarchy depth-first by exact name, by regular expression or by
 * predicate, returning the first match or every match, and optionally resolving a MonoBehaviour
 * component on what it finds. It also reparents a transform while keeping its local values, strips
 * "(Clone)" from names, sets the layer on a whole subtree, and detaches and destroys children.
 * Single-result searches go through FindGameObjectHelper, which tests a node before its children
 * and stops at the first hit. List searches go through FindGameObjectsHelper, which visits every
 * node and appends matches in pre-order. Failed name searches and failed regex component searches
 * warn through Log, while the plain regex searches log only when s_bLogging is set.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

namespace GameUtils
{
    /// <summary>
    /// Utility functions for managing nodes and their settings, or for searching for objects.
    /// </summary>
    public static class JALDALIXUtil
    {
        /// <summary>
        /// Unity's parent setter keeps the world placement, so the local position, scale and
        /// rotation are captured first and written back afterwards; the child then keeps the same
        /// offsets relative to its new parent.
        /// </summary>
        public static void SetParentTransform(Transform parent, Transform child)
        {
            Vector3 currentPosition = child.localPosition;
            Vector3 currentScale = child.localScale;
            Quaternion currentRotation = child.localRotation;
            child.parent = parent;
            child.localScale = currentScale;
            child.localPosition = currentPosition;
            child.localRotation = currentRotation;           
        }
        #region FIND FUNCTIONS
        /// <summary>
        /// Gates only the Info messages of the plain regex searches; nothing here sets it, so it
        /// stays false, and the name-based overloads warn regardless.
        /// </summary>
        private static bool s_bLogging = false;
        public delegate bool FindDelegate(GameObject go);
        /// <summary>
        /// When caseSensitive is false the name is lowered once here, and the helper lowers each
        /// node's name, so both sides of the comparison are lowercase.
        /// </summary>
        public static GameObject FindGameObject(GameObject obj, String name, bool caseSensitive=true)
        {
            string findName = name;
            if (!caseSensitive)
            {
                findName = name.ToLower();
            }
            GameObject returnObj = FindGameObjectHelper(obj, findName, caseSensitive);
            if (returnObj == null)
                Log.Warning("FindGameObject(" + obj.name + ", \"" + name + "\") did not find " + name);
            return returnObj;
        }
        /// <summary>
        /// The component is looked up only on the first object whose name matches; if that object
        /// lacks it, the result is null with no warning, even when a later match carries one.
        /// </summary>
        public static COMPONENT FindGameObject<COMPONENT>(GameObject obj, String name, bool seachChildrenForComponent=false, bool caseSensitive=true) where COMPONENT : MonoBehaviour
        {
            string findName = name;
            if (!caseSensitive)
            {
                findName = name.ToLower();
            }
            GameObject returnObj = FindGameObjectHelper(obj, findName, caseSensitive);
            if (returnObj == null)
            {
                Log.Warning("FindGameObject(" + obj.name + ", \"" + name + "\") did not find " + name);
                return default(COMPONENT);
            }
            else
            {
                if (seachChildrenForComponent)
                    return returnObj.GetComponentInChildren<COMPONENT>();
                else
                    return returnObj.GetComponent<COMPONENT>();
            }
        }
        public static COMPONENT FindGameObject<COMPONENT>(GameObject obj, Regex re, bool seachChildrenForComponent = false) where COMPONENT : MonoBehaviour
        {
            GameObject returnObj = FindGameObjectHelper(obj, re);
            if (returnObj == null)
            {
                Log.Warning("FindGameObject(" + obj.name + ", \"" + re.ToString() + "\") did not find " + re.ToString());
                return default(COMPONENT);
            }
            else
            {
                if (seachChildrenForComponent)
                    return returnObj.GetComponentInChildren<COMPONENT>();
                else
                    return returnObj.GetComponent<COMPONENT>();
            }
        }
        /// <summary>
        /// Unlike the single-result overload, every matching object is checked, and objects without
        /// the component are skipped, so the result can be shorter than the match list.
        /// </summary>
        public static List<COMPONENT> FindGameObjectList<COMPONENT>(GameObject obj, Regex re, bool seachChildrenForComponent = false) where COMPONENT : MonoBehaviour
        {
            List<GameObject> outList = new List<GameObject>();
            FindGameObjectsHelper(obj, re, ref outList);
            List<COMPONENT> outComponentList = new List<COMPONENT>();

            foreach (GameObject go in outList)
            {
                COMPONENT comp;
                if (seachChildrenForComponent)
                    comp = go.GetComponentInChildren<COMPONENT>();
                else
                    comp = go.GetComponent<COMPONENT>();
                if (comp != null)
                    outComponentList.Add(comp);
            }

            return outComponentList;
        }
        public static GameObject FindGameObject(GameObject obj, Regex re)
        {
            GameObject returnObj = FindGameObjectHelper(obj, re);
            if (returnObj == null && s_bLogging)
                Log.Info("FindGameObject(obj, " + re.ToString() + ") did not find " + re.ToString());
            return returnObj;
        }
        public static List<GameObject> FindGameObjectList(GameObject obj, Regex re)
        {
            List<GameObject> outList = new List<GameObject>();
            FindGameObjectsHelper(obj, re, ref outList);
            if (outList.Count == 0 && s_bLogging)
                Log.Info("FindGameObject(obj, " + re.ToString() + ") did not find anything matching " + re.ToString());
            return outList;
        }
        public static List<GameObject> FindGameObjectList(GameObject obj, FindDelegate predicate)
        {
            List<GameObject> outList = new List<GameObject>();
            FindGameObjectsHelper(obj, predicate, ref outList);
            return outList;
        }
        /// <summary>
        /// Tests obj itself first, then walks up through transform.parent one level at a time until
        /// the predicate holds, returning null at the root.
        /// </summary>
        public static GameObject FindParent(GameObject obj, FindDelegate findDelegate)
        {
            if (obj == null || obj.transform == null)
                return null;
            else if (findDelegate(obj))
                return obj;
            else if (obj.transform.parent != null && obj.transform.parent.gameObject != null)
                return JALDALIXUtil.FindParent(obj.transform.parent.gameObject, findDelegate);
            return null;
        }
        /// <summary>
        /// Pre-order depth-first: with root A whose children are B (holding C) and then C, a search
        /// for "C" returns B's child, because B's whole subtree is searched before the second
        /// child.
        /// </summary>
        private static GameObject FindGameObjectHelper(GameObject obj, String name, bool caseSensitive=true)
        {
            if (obj == null)
                return null;
            else
            {
                String curName = obj.name;
                if (!caseSensitive)
                {
                    curName = curName.ToLower();
                }
                if (curName.Equals(name))
                    return obj;
                else
                {
                    int numChildren = obj.transform.childCount;
                    for (int i = 0; i < numChildren; ++i)
                    {
                        GameObject theObj = JALDALIXUtil.FindGameObjectHelper(obj.transform.GetChild(i).gameObject, name, caseSensitive);
                        if (theObj != null)
                            return theObj;
                    }
                    return null;
                }
            }
        }
        private static GameObject FindGameObjectHelper(GameObject obj, Regex re)
        {
            if (obj == null)
                return null;
            else if (re.IsMatch(obj.name))
                return obj;
            else
            {
                int numChildren = obj.transform.childCount;
                for (int i = 0; i < numChildren; ++i)
                {
                    GameObject theObj = JALDALIXUtil.FindGameObjectHelper(obj.transform.GetChild(i).gameObject, re);
                    if (theObj != null)
                        return theObj;
                }
                return null;
            }
        }
        /// <summary>
        /// A node is added before its children are visited, so ancestors precede descendants in
        /// outList, and a matching node's children are still searched.
        /// </summary>
        private static void FindGameObjectsHelper(GameObject obj, Regex re, ref List<GameObject> outList)
        {
            if (obj == null)
                return;
            if (re.IsMatch(obj.name))
                outList.Add(obj);
            int numChildren = obj.transform.childCount;
            for (int i = 0; i < numChildren; ++i)
            {
                JALDALIXUtil.FindGameObjectsHelper(obj.transform.GetChild(i).gameObject, re, ref outList);
            }
        }
        private static void FindGameObjectsHelper(GameObject obj, FindDelegate predicate, ref List<GameObject> outList)
        {
            if (obj == null)
                return;
            if (predicate(obj))
            {
                outList.Add(obj);
            }

            int numChildren = obj.transform.childCount;
            for (int i = 0; i < numChildren; ++i)
            {
                JALDALIXUtil.FindGameObjectsHelper(obj.transform.GetChild(i).gameObject, predicate, ref outList);
            }
        }
        #endregion
        #region OTHER FUNCTIONS
        /// <summary>
        /// Remove(index) cuts everything from the first "(Clone)" to the end, so
        /// "Enemy(Clone)(Clone)" becomes "Enemy" in one pass, and "Enemy(Clone) 2" also becomes
        /// "Enemy". The same object is returned, renamed in place.
        /// </summary>
        public static GameObject RemoveCloneFromName(GameObject objectToClean)
        {
            while (objectToClean.name.Contains("(Clone)"))
            {
                int index = objectToClean.name.IndexOf("(Clone)");
                objectToClean.name = objectToClean.name.Remove(index);

            }
            return objectToClean;
        }
        public static void SetLayerRecursive(GameObject go, int layer)
        {
            if (go == null)
                return;

            // Passing true includes inactive objects, and the result also contains go's own
            // Transform, so go gets the layer too.
            Transform[] trans = go.GetComponentsInChildren<Transform>(true);
            foreach (Transform t in trans)
            {
                t.gameObject.layer = layer;
            }
        }


        /// <summary>
        /// Removes all the children from the given object, and then safely destroys it.
        /// </summary>
        public static void DetachChildrenAndDestroy(GameObject go, List<GameObject> ignoreList = null)
        {
            if (go == null)
                return;

            // Children are gathered into an array first, because setting a child's parent to null
            // removes it from go and shifts the later indices; detaching inside a GetChild loop
            // would skip children. Ignored children leave a null slot and stay attached, and go
            // itself is not destroyed.
            int cnt = go.transform.childCount;
            Transform[] temp = new Transform[cnt];
            for (int i = 0; i < cnt; ++i)
            {
                var childObj = go.transform.GetChild(i).gameObject;
                if (ignoreList == null || !ignoreList.Contains(childObj))
                {
                    temp[i] = childObj.transform;
                }
            }
            for (int i = 0; i < cnt; ++i)
            {
                if (temp[i] == null)
                    continue;

                temp[i].parent = null;
                // DestroyImmediate removes the object at once rather than at the end of the frame.
                GameObject.DestroyImmediate(temp[i].gameObject);
            }
        }

        #endregion
    }
}
