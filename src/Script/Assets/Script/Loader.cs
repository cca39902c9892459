/*
 * Loads assets from Unity Resources by folder prefix (texts/, images/, materials/, audios/,
 * prefabs/). Missing textures, materials, audio and prefabs fall back to a no_* asset in the same
 * folder, while missing text returns null. Materials are cloned, given the requested texture and
 * cached per material-and-texture pair. Clear destroys the cached clones and unloads unused
 * assets.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System;


    public static class Loader
    {

        // 文字列の読み込み
        // @path 例："texts/"
        public static string LoadText(string path, string textName)
        {
            // The path is prefixed verbatim, so it needs its trailing slash: "texts/" plus "a"
            // loads Resources/texts/a.
            string resourcesPath = string.Format("{0}{1}", path, textName);
            TextAsset textAsset = Resources.Load(resourcesPath) as TextAsset;

            if (null == textAsset)
            {
                return null;
            }

            if (null == textAsset.bytes)
            {
                return null;
            }

            // The bytes are decoded by StreamReader's default UTF-8 handling, which also honours a
            // byte-order mark.
            MemoryStream memoryStream = new MemoryStream(textAsset.bytes);
            StreamReader streamReader = new StreamReader(memoryStream);
            string textString = streamReader.ReadToEnd();
            memoryStream.Close();
            streamReader.Close();

            textAsset = null;
            memoryStream = null;
            streamReader = null;

            return textString;
        }

        // 文字列の読み込み
        // @textName 拡張子を除くリソースのパス
        // @return 読み込んだテキスト
        // ==========================
        // テキストは、Resources/texts/フォルダに準備しておきます
        public static string LoadText(string textName)
        {
            return LoadText("texts/", textName);
        }

        // テクスチャの読み込み
        // 引数：パス名
        public static Texture2D LoadTexture(string path)
        {
            Texture2D texture = Resources.Load(string.Format("images/{0}", path)) as Texture2D;

            if (!texture)
            {
                return Resources.Load("images/no_texture") as Texture2D;
            }

            return texture;
        }

        // 既にあるマテリアルを参照する
        // 同じマテリアルでテクスチャを変えるなら、これでも可
        public static Material LoadMaterial(string materialName, string texturePath)
        {
            // The key compares both strings by value. The same material requested with two
            // different textures therefore yields two separate cached clones.
            DoubleString doubleString = new DoubleString(materialName, texturePath);

            // ダブっていたらそれを返す
            if (_materials.ContainsKey(doubleString))
            {
                return _materials[doubleString];
            }

            Material material = Resources.Load(string.Format("materials/{0}", materialName)) as Material;

            // The fallback material is returned as loaded, neither cloned nor cached, so the next
            // call for this name tries the load again.
            if (!material)
            {
                return Resources.Load("materials/no_material") as Material;
            }

            // クローンしないと、他に影響を与えてしまう
            material = UnityEngine.Object.Instantiate(material) as Material;
            // The clone's name records both halves of the key: material "m" with texture "t"
            // becomes "m(t)".
            material.name = string.Format("{0}({1})", materialName, texturePath);

            // メインテクスチャを取得して、ディクショナリに入れる
            Texture mainTexture = LoadTexture(texturePath);
            material.mainTexture = mainTexture;

            _materials.Add(doubleString, material);

            return material;
        }

        // オーディオクリップを読み込む
        public static AudioClip LoadAudio(string path)
        {
            AudioClip audioClip = Resources.Load(string.Format("audios/{0}", path)) as AudioClip;

            if (!audioClip)
            {
                return Resources.Load("audios/no_audio") as AudioClip;
            }

            return audioClip;
        }

        // ゲームオブジェクトを得る
        // 一つのファイルから作り出せるものはオブジェクト一つ
        public static GameObject LoadPrefab(string path, bool isPreLoading = false)
        {
            UnityEngine.Object prefabObject = Resources.Load(string.Format("prefabs/{0}", path));

            // もし、ファイルが見つからなかったら
            if (!prefabObject)
            {
                prefabObject = Resources.Load("prefabs/no_prefab");
            }

            // Preloading makes an inactive copy named pre_loading_object, with every script on it
            // and its children disabled. The copy is left in the scene and null is returned
            // instead of it.
            if (isPreLoading)
            {
                GameObject preLoadingObject = UnityEngine.Object.Instantiate(prefabObject) as GameObject;
                preLoadingObject.name = "pre_loading_object";
                preLoadingObject.SetActive(false);
                Script.EnableScripts(preLoadingObject, false);

                return null;
            }

            // Each call makes a new instance, which the caller owns.
            return UnityEngine.Object.Instantiate(prefabObject) as GameObject;
        }

        // クリアする
        // 既存のものは、解放する
        public static void Clear()
        {
            // 強制削除
            foreach (Material material in _materials.Values)
            {
                // Destroys the clones made by LoadMaterial. Any material handed out earlier is
                // gone after this, so callers must load it again.
                UnityEngine.Object.Destroy(material);
            }

            _materials.Clear();

            // Unloads assets nothing references any more, which can now include textures the
            // destroyed clones used.
            Resources.UnloadUnusedAssets();
        }

        // 2つの文字列
        private struct DoubleString
        {
            /// <summary>
            /// Used only as the dictionary key; the default struct equality compares both strings.
            /// </summary>
            public string _LeftString;
            public string _RightString;

            public DoubleString(string left, string right)
            {
                _LeftString = left;
                _RightString = right;
            }
        }

        // マテリアルの配列
        private static Dictionary<DoubleString, Material> _materials = new Dictionary<DoubleString, Material>();
    }
