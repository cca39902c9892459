/*
 * Sets the enabled flag of every MonoBehaviour on a GameObject and, by recursion, on all its
 * descendants. The string overload finds the object by name first.
 */
using UnityEngine;

    public static class Script
    {

        // 使用する型のオブジェクトごとに停止, 再開できる
        public static void EnableScripts(GameObject gameObject, bool enable)
        {
            // A missing or destroyed object is ignored, including one that Find failed to find.
            if (!gameObject)
            {
                return;
            }

            // コンポーネントを見て、使用するスクリプトを取り出す
            MonoBehaviour[] scripts = gameObject.GetComponents<MonoBehaviour>();

            foreach (MonoBehaviour script in scripts)
            {
                script.enabled = enable;
            }

            // 子要素も調べる
            Transform parentTransform = gameObject.transform;
            int childCount = parentTransform.childCount;

            for (int i = 0; i < childCount; i++)
            {
                EnableScripts(parentTransform.GetChild(i).gameObject, enable);
            }
        }

        public static void EnableScripts(string gameObjectName, bool enable)
        {
            // GameObject.Find only sees active objects, so naming an inactive one changes nothing.
            GameObject gameObject = GameObject.Find(gameObjectName);
            EnableScripts(gameObject, enable);
        }
    }
