/*
 * Creates the CRI middleware objects, namely the library initializer, the error handler and
 * CriAtom, from prefabs under Resources/Prefabs/CriWare, and keeps them in static fields. A static
 * flag makes repeat calls to SetupComponents do nothing once all three exist.
 */
using UnityEngine;

namespace ZalviDor.Common
{
public class CriWareComponentControl 
{
    // コンポーネントの重複を防ぐフラグ
    static bool isInstantiated = false;

    // インスタンスを管理するオブジェクト
    static GameObject objCriWareInitializer;
    static GameObject objCriWareErrorHandler;
    static GameObject objCriAtom;

    // プレハブのパス
    const string strPrefabDirectory = "Prefabs/CriWare/";
    const string strPrefabCriWareInitializer = "CriWareLibraryInitializer";
    const string strPrefabCriWareErrorHandler = "CriWareErrorHandler";
    const string strPrefabCriAtom = "CriAtom";

    public CriWareComponentControl()
    {
    }

    /// <summary>
    /// プレハブからコンポーネントをセットアップする
    /// </summary>
    public static void SetupComponents()
    {
        if (!isInstantiated)
        {
            InstanciatePrefabs();
            // The flag is set only after instantiation returns, so if a load or instantiate
            // throws, a later call runs the whole sequence again.
            isInstantiated = true;
        }
    }

    /// <summary>
    /// プレハブのインスタンシエートを行いコンポーネントを生成する
    /// </summary>
    private static void InstanciatePrefabs()
    {
        GameObject objPrefab = null;

        // CriWareライブラリのイニシャライザのインスタンシエート

        objPrefab = (GameObject)Resources.Load(strPrefabDirectory + strPrefabCriWareInitializer);
        objCriWareInitializer = (GameObject)GameObject.Instantiate(objPrefab);
        // Each instance is renamed to its prefab name, which drops the "(Clone)" suffix Unity
        // adds.
        objCriWareInitializer.name = strPrefabCriWareInitializer;

        // CriWareエラーハンドラのインスタンシエート

        objPrefab = (GameObject)Resources.Load(strPrefabDirectory + strPrefabCriWareErrorHandler);
        objCriWareErrorHandler = (GameObject)GameObject.Instantiate(objPrefab);
        objCriWareErrorHandler.name = strPrefabCriWareErrorHandler;

        // CriAtomのインスタンシエート

        objPrefab = (GameObject)Resources.Load(strPrefabDirectory + strPrefabCriAtom);
        objCriAtom = (GameObject)GameObject.Instantiate(objPrefab);
        objCriAtom.name = strPrefabCriAtom;
    }
}
}
