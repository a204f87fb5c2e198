/*
 * Debug singleton that stays loaded across scenes. Once other code assigns BattleCoreInterface,
 * pressing A or S calls ChangeAI with a fixed pair of ids.
 */
using ZalviDor.BattleCore;
using UnityEngine;

public class DummyCpuChanger : MonoBehaviour
{
    public BattleCorePlayerInterface BattleCoreInterface;


    public static DummyCpuChanger Instance;
    // Use this for initialization
    void Start()
    {
        Instance = this;
        DontDestroyOnLoad(gameObject);

        // Cleared at start, so the keys do nothing until an interface is assigned after Start.
        BattleCoreInterface = null;
    }

    // Update is called once per frame
    void Update()
    {
        if (BattleCoreInterface == null) return;

        // GetKeyUp is true only in the frame the key is released, so each press switches once.
        if (Input.GetKeyUp(KeyCode.A))
        {
            //指定を試す
            BattleCoreInterface.ChangeAI(9999, 10001);
        }

        if (Input.GetKeyUp(KeyCode.S))
        {
            //指定を試す
            BattleCoreInterface.ChangeAI(9999, 10002);
        }
    }
}
