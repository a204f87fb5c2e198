/*
 * Configures one debug card. Setup stores the skill id and type and routes the button's click to
 * the OnClick callback. It takes the card sprite from a shared sprite table, or a fallback, and
 * shows the skill number in a color chosen by type. OnClick is read when the click happens, so it
 * can be assigned before or after Setup.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugCardSelector : MonoBehaviour {
    public UnityEngine.Events.UnityAction<GameObject> OnClick { get; set; }
    public int SkillID { get; private set; }
    public int WazaType { get; private set; }
    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
    /// <summary>
    /// Can be called again on the same card, because old script listeners are removed before the
    /// new one is added.
    /// </summary>
    public void Setup(int id_char, int id_skill, int waza_type)
    {
        SkillID = id_skill;
        WazaType = waza_type;
        
        GameObject buttonObject = gameObject.transform.FindChild("CardButton").gameObject;
        if (buttonObject == null) { return; }
        Button button = buttonObject.GetComponent<Button>();
        // Removes listeners added from script, so repeated Setup calls do not stack click
        // handlers.
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(
            () =>
            {
                if (OnClick != null) { OnClick(gameObject); }
                return;
            }
        );
        Image img = buttonObject.GetComponent<Image>();
        Sprite card_sprite = null;
        if (ZalviDor.ElbeTo.BattleCoreMain.s_card_data != null)
        ZalviDor.ElbeTo.BattleCoreMain.s_card_data.TryGetValue("Card_Skill_" + id_char + "_" + id_skill.ToString("D3"), out card_sprite);
        // The fallback sprite is used when the table is absent or has no entry for the key.
        if (card_sprite == null) { card_sprite = Resources.Load<Sprite>("Images/Cards/WIPIcon"); }
        img.sprite = card_sprite;
        Text text = gameObject.transform.FindChild("CardText").GetComponent<Text>();
        // Pads to at least two digits, so 7 shows as "07" and 123 as "123".
        text.text = id_skill.ToString("D2");
        // Types 0 to 4 each get a fixed color, and any other value shows white.
        switch (WazaType)
        {
            case 0:
                text.color = Color.blue;
                break;
            case 1:
                text.color = Color.green;
                break;
            case 2:
                text.color = Color.yellow;
                break;
            case 3:
                text.color = Color.red;
                break;
            case 4:
                text.color = Color.black;
                break;
            default:
                text.color = Color.white;
                break;
        }
    }
}
