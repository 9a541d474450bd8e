/*
 * Moves a thrown ball along a path made by blending two skill clips, min and max, by weight, then
 * bending it so it ends on the target. The clips play at speed 0 and their time is advanced by
 * hand in FixedUpdate. A second pair (_min/_max) is set to a future time to predict the ball's
 * position for batting. Init builds these pivots and must run before Throw, which computes
 * offsets, speed and strike time. For left-handed throws, the pivots mirror x and the offsets are
 * negated.
 */
using UnityEngine;
using System.Collections;

public class _BallThrow : MonoBehaviour {
    /// <summary>공의 기술 : _BallData에 저장되어있음</summary>
    public _BallData.PitchingSkill actSkill;

    public float weight;
    float invWeight;

    float ballSpeed;
    float ballDeltaTime;
    /// <summary>투구 속도(km)</summary>
    public float speedKm = 100.0f;
    /// <summary>투구 속도(km)</summary>
    [HideInInspector]
    public float curSpeedKm = 100.0f;

    public Transform targetCoor;
    [HideInInspector]
    public float startCoor;
    /// <summary>
    /// Local z of the skill's offsetMin: the depth of travel over which the target correction grows
    /// to full size.
    /// </summary>
    float lengthCoor;

    [HideInInspector]
    public Transform ballCoor;
    [HideInInspector]
    public Transform ballCoorPivot;

    Vector3 offsetMin;
    Vector3 offsetMax;
    Transform minCoor;
    Transform maxCoor;
    Transform _min;
    Transform _max;

    [HideInInspector]
    public Vector3 targetPosition;

    AnimationState aniStateMin;
    AnimationState aniStateMax;

    [HideInInspector]
    public bool IsThrowActive = false;

    bool IsLeftBall;
    [HideInInspector]
    public float secondToMove;
    [HideInInspector]
    public float strikeTime;

    static public _BallThrow curBall = null;
    Transform ballObjectTM;

    public Vector3 forceStart = Vector3.zero;

    void OnDestroy() {
        // The ball transform may have been reparented, for instance under the catcher, and then
        // would not be destroyed with this object.
        if (ballCoor != null && ballCoor.parent != this.transform) {
            DMScene.DestroyOnScene(ballCoor.gameObject);
        }

        if (curBall == this) {
            curBall = null;
        }
    }

    public void Init(_BallData.PitchingSkill skill, float fianlSkillWeight, float speedKm, Transform targetObj) {
        // Read before Init builds the pivots, which mirror on this flag.
        IsLeftBall = Tables.instance.GetData("game/isLeftBall").AsBool;

        actSkill = skill;
        weight = fianlSkillWeight;

        curSpeedKm = this.speedKm = speedKm;
        targetCoor = targetObj;
        this.Init();
    }

    public void Init() {
        minCoor = AddBallAni(actSkill.min as AnimationClip);
        maxCoor = AddBallAni(actSkill.max as AnimationClip);
        _min = CopyAnimation(minCoor, actSkill.min as AnimationClip);
        _max = CopyAnimation(maxCoor, actSkill.max as AnimationClip);

        aniStateMin = minCoor.GetComponent<Animation>()[actSkill.min.name];
        aniStateMax = maxCoor.GetComponent<Animation>()[actSkill.max.name];

        // Both live states start one fixed step in and are always set together, so GetAniTime
        // reads only the min state.
        aniStateMax.time = aniStateMin.time = Time.fixedDeltaTime;

        IsAnimation = false;
    }

    public float GetAniTime() {
        return aniStateMin.time;
    }

    public float GetAniMaxTime() {
        return aniStateMin.length;
    }

    public void SetPivot(GameObject pivot) {
        ballCoorPivot = pivot.transform;
    }

    public void RestorePivot() {
        // While the ball is caught it stays with the catcher; only a separate pivot is detached.
        if (Catching.instance.IsCatching) {
            if (ballCoorPivot != ballCoor) {
                ballCoorPivot.parent = null;
            }

            return;
        }

        if (ballCoorPivot) {
            ballCoorPivot.parent = null;
        }

        // Otherwise both references return to the original child, which is reparented here.
        ballCoorPivot = ballCoor = ballObjectTM;

        if (ballCoor != null) {
            ballCoor.parent = this.transform;
        }
    }

    public void GetStrikeTime(DMSimpleJSON.JSONNode store) {
        store["result"]["strikeTime"] = strikeTime.ToString();
    }

    void Awake() {
        ballCoorPivot = ballCoor = ballObjectTM = this.transform.GetChild(0).transform;
    }

    public void SetForceStartCoor(Vector3 start) {
        forceStart = start;
    }

    void MirrorTransform(Transform tm) {
        Vector3 pos = tm.position;
        pos.x = -pos.x;
        tm.position = pos;
    }

    public void Throw(Transform ballTM, Transform startTM, float timeScale) {
        curBall = this;
        IsAnimation = true;
        IsThrowActive = true;

        DMTransform.SetChild(ballTM, this.transform, Vector3.zero, Quaternion.identity);
        // A forced start with nonzero z overrides startTM for this throw only, then is cleared.
        this.transform.position = forceStart.z != 0.0f ? forceStart : startTM.position;
        forceStart = Vector3.zero;

        this.transform.localScale = Vector3.one;

        ballCoor.localPosition = Vector3.zero;
        ballCoor.rotation = startTM.rotation;

        targetPosition = targetCoor.position;
        startCoor = ballCoor.position.z;
        lengthCoor = actSkill.offsetMin.z;

        offsetMin = actSkill.offsetMin;
        offsetMax = actSkill.offsetMax;

        if (IsLeftBall) {
            offsetMin.x = -offsetMin.x;
            offsetMax.x = -offsetMax.x;
        }

        // The gap between the target and where the clip's offset point lands in world space;
        // CaclBallCoor adds it in proportion to the depth travelled.
        offsetMin = targetPosition - this.transform.localToWorldMatrix.MultiplyPoint(offsetMin);
        offsetMax = targetPosition - this.transform.localToWorldMatrix.MultiplyPoint(offsetMax);

        //ball
        float speed = speedKm / 3.6f;
        // speed is km/h converted to m/s (144 gives 40); distance is the z gap from the ball's
        // start to the target.
        float distance = Mathf.Abs(targetPosition.z - startCoor);
        float fastTime = distance / actSkill.timeMin;
        float lowTime = distance / actSkill.timeMax;

        float fastSpeed = speed / fastTime;
        float lowSpeed = speed / lowTime;

        // Each value lerps from its timeMin version to its timeMax version by weight; 0.5 gives
        // the midpoint.
        secondToMove = fastTime + (lowTime - fastTime) * weight;
        ballSpeed = fastSpeed + (lowSpeed - fastSpeed) * weight;
        // Clip time advanced per fixed step: ballSpeed 1.2 and a 0.02 s step give 0.024.
        ballDeltaTime = ballSpeed * Time.fixedDeltaTime;
        // Real seconds to cover the blended clip time: timeMin 0.4, timeMax 0.6 and weight 0.5
        // give 0.5, and with ballSpeed 1.25 that is 0.4.
        strikeTime = (actSkill.timeMin + (actSkill.timeMax - actSkill.timeMin) * weight) / ballSpeed;

        invWeight = 1.0f - weight;

        SetBallSpeedScale(timeScale);

        this.transform.parent.SendMessage("SetState", _Ball.eState.throwStart);

        if (ballCoor.childCount > 0) {
            ballCoor.GetChild(0).gameObject.SetActive(true);
        }
    }

    public void SetBallSpeedScale(float scale) {
        // Each call compounds on the current values; Throw recomputes them just before calling
        // this.
        secondToMove *= scale;
        ballSpeed *= scale;
        ballDeltaTime *= scale;
        strikeTime /= scale;

        curSpeedKm = speedKm * scale;
    }

    Transform AddBallAni(AnimationClip clip) {
        Transform pivot = new GameObject("pivot").transform;
        pivot.parent = transform;
        pivot.localPosition = Vector3.zero;
        pivot.localRotation = Quaternion.identity;

        if (IsLeftBall) pivot.localScale = new Vector3(-1, 1, 1);

        Transform ctrl = new GameObject().transform;
        ctrl.parent = pivot;
        ctrl.localPosition = Vector3.zero;
        ctrl.localRotation = Quaternion.identity;

        Animation animation = ctrl.gameObject.AddComponent<Animation>();
        animation.AddClip(clip, clip.name);
        animation.animatePhysics = true;
        animation.playAutomatically = false;
        animation.cullingType = AnimationCullingType.AlwaysAnimate;
        // Playing at speed 0 keeps the state active while its time is set manually.
        animation[clip.name].speed = 0.0f;
        animation.Play(clip.name);
        return ctrl;
    }

    Transform CopyAnimation(Transform src, AnimationClip clip) {
        Transform copy = AddBallAni(clip);
        copy.parent = src.parent;

        return copy;
    }

    public IEnumerator CaclImpactBallPosition(float time, DMDelagate.CallbackVector3 callback) {
        // Returned unchanged when ballCoor is null and the throw is not in the state handled
        // below.
        Vector3 impact = new Vector3(0.0f, 0.0f, 1000.0f);

        if (ballCoor != null) {
            AnimationState aniStat = minCoor.GetComponent<Animation>()[actSkill.min.name];
            float newTime = aniStat.time + time;

            if (newTime <= aniStat.length) {
                AnimationState copyStateMin = _min.GetComponent<Animation>()[actSkill.min.name];
                _max.GetComponent<Animation>()[actSkill.max.name].time = copyStateMin.time = newTime;
                // One fixed step lets the animation apply the new time to the copies before their
                // positions are read.
                yield return new WaitForFixedUpdate();
                impact = CaclBallCoor(_min, _max);
            }
            else {
                // A look-ahead past the clip's end reports z -1000.
                impact.z = -1000.0f;
            }
        }
        else if (IsThrowActive && !IsAnimation) {
            // Catching
            impact.z = -1000.0f;
        }

        callback(impact);
    }

    Vector3 CaclBallCoor(Transform min, Transform max) {
        Vector3 curCoor = min.position * invWeight + max.position * weight;
        // scale is 0 at the start depth and 1 after lengthCoor of z travel, so the correction
        // grows along the path. With weight 0.25, the blend takes 75% min and 25% max.
        float scale = Mathf.Abs(curCoor.z - startCoor) / lengthCoor;

        curCoor += offsetMin * scale * invWeight + offsetMax * scale * weight;
        return curCoor;
    }

    public Vector3 FinishBallCoor() {
        Matrix4x4 localToWorld = this.transform.localToWorldMatrix;
        Vector3 finishMin = actSkill.finishMin;
        Vector3 finishMax = actSkill.finishMax;

        if (IsLeftBall) {
            finishMin.x = -finishMin.x;
            finishMax.x = -finishMax.x;
        }

        // Skill finish points, mirrored if needed, are placed in this object's space and then
        // blended and corrected like a live position.
        finishMin = localToWorld.MultiplyPoint(finishMin);
        finishMax = localToWorld.MultiplyPoint(finishMax);

        Vector3 curCoor = finishMin * invWeight + finishMax * weight;
        float scale = Mathf.Abs(curCoor.z - startCoor) / lengthCoor;

        curCoor += offsetMin * scale * invWeight + offsetMax * scale * weight;
        return curCoor;
    }

    [HideInInspector]
    public bool IsAnimation;

    public void FixedUpdate () {
        if (ballCoor == null) {
            return;
        }

        if (IsAnimation) {
            // Stops within 0.001 s of the clip's end; UpdateThrow is still sent on that last step.
            if (aniStateMin.time + 0.001f >= aniStateMin.length) {
                IsAnimation = false;
            }

            if (IsAnimation) UpdateAnimation();
            if (IsThrowActive) this.transform.parent.SendMessage("UpdateThrow");
        }
    }

    protected void UpdateAnimation() {
        float deltaTime = ballDeltaTime * Time.timeScale;

        // The position comes from the pose at the current time; the time advance below shows on
        // the next step.
        Vector3 newPosition = CaclBallCoor(minCoor, maxCoor);
        Quaternion newRotation = Quaternion.Slerp(minCoor.rotation, maxCoor.rotation, weight);

        StrikeZone.instance.EffectStrikeTargetMark(ballCoor.position.z, newPosition.z, targetPosition);

        float time = aniStateMin.time + deltaTime;

        // Position goes to the pivot and rotation to ballCoor; these can differ after SetPivot.
        ballCoorPivot.position = newPosition;
        ballCoor.rotation = newRotation;
        // Clamped to the clip length so FixedUpdate's end check is reached.
        aniStateMax.time = aniStateMin.time = time >= aniStateMin.length ? aniStateMin.length : time;
    }
}
