/*
 * Wraps one player's character model. It loads the model from chaPath or swaps it by ID, parents
 * it under this object, and shows the bat or ball pivot according to athletePos. Start and the
 * character property both go through Init, so the model and the TouchZone under /Control are found
 * lazily on first use. Subclasses override Ready, Begin and End. Coroutine helpers wait on the
 * child Animator's layer-0 state before running a callback.
 */
using UnityEngine;
using System.Collections;

public class Athlete : MonoBehaviour {
    public string chaPath;
    [HideInInspector]
    public GameObject chaObj;
    [HideInInspector]
    public Transform controlZone;

    [HideInInspector]
    public int idleHash = Animator.StringToHash("Hitter.BattingIdle");
    [HideInInspector]
    public int readyHash = Animator.StringToHash("Hitter.BattingReady");

    /// <summary>선수 종류</summary>
    public eAthlete athletePos = eAthlete.none;
    /// <summary>스킬 이름</summary>
    protected string skillName = string.Empty;
    /// <summary>
    /// Blend weight for the skill; SetCharacter and ChangeCharacter reset it to 0.5 along with an
    /// empty skill name.
    /// </summary>
    protected float skillWeight = 0.5f;

    /// <summary>선수 종류</summary>
    public enum eAthlete {
        none = -1,
        hitter,
        pitcher,
        menu
    }

    /// <summary>
    /// Runs before Start, so the role starts as none. Init's first pass then finds controlZone null
    /// and applies the none setup: bat shown, ball hidden.
    /// </summary>
    void Awake() {
        skillName = string.Empty;
        athletePos = eAthlete.none;
        controlZone = null;
    }

    public Character character {
        get {
            // Lazily loads the model; if chaPath is empty and no model was set, chaObj stays null
            // here.
            if (chaObj == null) {
                Init();
            }

            return chaObj.GetComponent<Character>();
        }
    }

	public void Init() {
        if (chaObj == null && !string.IsNullOrEmpty(chaPath)) {
            var ass = FB2Resources.assetMng.LoadAsset<DMAssetObject>(chaPath);
            SetCharacter(ass.Instantiate(new DMInstantiate(this.transform)).gameObject);
        }

        // Only the first Init locates and hides the touch zone and applies the current role; later
        // calls skip this block.
        if (controlZone == null) {
            controlZone = DMTransform.SerachChild(GameObject.Find("/Control").transform, "TouchZone");
            controlZone.gameObject.SetActive(false);

            SetAthletePosCtrl();
        }
    }

    void Start () {
        Init();

        character.InitBall();
    }

    public void SetCharacter(GameObject _cha) {
        chaObj = _cha;
        chaObj.GetComponent<Character>().Init();
        chaObj.SetActive(true);

        skillName = string.Empty;
        skillWeight = 0.5f;

        DMTransform.SetChild(transform, chaObj.transform, Vector3.zero, Quaternion.identity);
    }

    public void SetAthletePos(eAthlete _athletePos) {
        // Setting the same role again is ignored, so the controller and pivots are not reapplied.
        if (athletePos == _athletePos) {
            return;
        }

        athletePos = _athletePos;

        SetAthletePosCtrl();
    }

    void SetAthletePosCtrl() {
        Character character = chaObj.GetComponent<Character>();

        character.SetController(athletePos);

        // Only pitcher shows the ball pivot and hides the bat; hitter, menu and none all get the
        // bat.
        if (athletePos == eAthlete.pitcher) {
            character.GetPivot(Character.eEquip.bat).gameObject.SetActive(false);
            character.GetPivot(Character.eEquip.ball).gameObject.SetActive(true);
        }
        else {
            character.GetPivot(Character.eEquip.bat).gameObject.SetActive(true);
            character.GetPivot(Character.eEquip.ball).gameObject.SetActive(false);
        }
    }

    public void ChangeCharacter(string chaID) {
        // The current bat ID is read first so the replacement character is loaded with the same
        // bat.
        string batID = chaObj.GetComponent<Character>().batID;

        if (chaObj) {
            DMScene.DestroyOnScene(chaObj);
        }

        GameObject newCha = Character.LoadCharacterFromID(chaID, batID, new DMInstantiate(), null);
        SetCharacter(newCha);
        SetAthletePosCtrl();

        Character character = newCha.GetComponentInChildren<Character>();

        // Rebinds this object's role scripts to the new model: Batting and Impact for a hitter,
        // Pitching for any other role.
        if (athletePos == eAthlete.hitter) {
            GetComponent<Batting>().InitCharacter(character);
            GetComponent<Impact>().InitCharacter(character);
        }
        else {
            GetComponent<Pitching>().InitCharacter(character);
        }

        skillName = string.Empty;
        skillWeight = 0.5f;
    }

    public virtual void Ready(bool IsReady) {
        Animator animator = GetComponentInChildren<Animator>();
        if (animator == null) {
            return;
        }

        // Speed goes back to 1 because Batting.Swing sets it to the swing speed.
        animator.speed = 1.0f;
        animator.SetBool("Ready", IsReady);
    }

    public virtual void Begin() {
    }

    public virtual void End() {
    }

    public bool IsAnimation(int hash) {
        Animator animator = GetComponentInChildren<Animator>();

        return animator.GetCurrentAnimatorStateInfo(0).nameHash == hash;
    }

    public void WaitToAnim(int hash, DMDelagate.Callback callBack) {
        StartCoroutine(this.WaitToAnim(callBack, hash, GetComponentInChildren<Animator>()));
    }

    IEnumerator WaitToAnim(DMDelagate.Callback callBack, int hash, Animator anim) {
        // Polls once per frame; if a scene load starts, the loop ends and the callback is skipped.
        while (!DMScene.IsLoadScene) {
            if (anim.GetCurrentAnimatorStateInfo(0).nameHash == hash) {
                break;
            }

            yield return null;
        }

        if (!DMScene.IsLoadScene) {
            callBack();
        }
    }

    public void WaitToNotAnim(int[] hashs, DMDelagate.Callback callBack) {
        StartCoroutine(this.WaitToNotAnim(callBack, hashs, GetComponentInChildren<Animator>()));
    }

    IEnumerator WaitToNotAnim(DMDelagate.Callback callBack, int[] hashs, Animator anim) {
        while (!DMScene.IsLoadScene) {
            bool IsSame = false;

            // Keeps waiting while layer 0 is in any listed state. An empty array ends the wait at
            // once and fires the callback, unless a scene is loading.
            foreach (int hash in hashs) {
                if (anim.GetCurrentAnimatorStateInfo(0).nameHash == hash) {
                    IsSame = true;
                    break;
                }
            }

            if (!IsSame) {
                break;
            }

            // Rechecks after each fixed step rather than each frame.
            yield return new WaitForFixedUpdate();
        }

        if (!DMScene.IsLoadScene) {
            callBack();
        }
    }

    /// <summary>스킬 이름</summary>
    public virtual void SetSkillName(string skillName) {
        if (skillName == this.skillName) {
            return;
        }

        this.skillName = skillName;
    }

    public virtual void SetSkillWeight(float skillWeight) {
        this.skillWeight = skillWeight;
    }

    /// <summary>스킬 이름</summary>
    public string GetSkillName() {
        return skillName;
    }

    public float GetSkillWeight() {
        return skillWeight;
    }
}
