/*
 * Drives the hitter's swing. It starts the bat animation and weapon trails, then, for each ball
 * still being thrown, predicts where it will be after the impact time. That point is tested
 * against the strike zone depth and an inflated bat capsule. The result (Whiff, Hit, or Empty when
 * no ball is in flight) goes to Impact and to the caller's callback, and EndEffect is scheduled to
 * stop the trails. The component is disabled except while a swing is being resolved, and
 * DelaySwing defers a swing until the animator leaves idle.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Batting : MonoBehaviour {
    static public Batting instance;

    public float battingImpactTime = 0.1f;

    Transform trail;

    /// <summary>
    /// One corner per eDir value, four in all, relative to this transform.
    /// </summary>
    public Vector3[] coors = new Vector3[(int)eDir.Max];
    public Quaternion[] angles = new Quaternion[(int)eDir.Max];

    Animator anim;
    Impact impact;

    public enum eDir {
        LeftTop = 0,
        RightTop,
        RightBottom,
        LeftBottom,
        Max,
    }

    void Awake() {
        instance = this;
    }

    public float GetBattingImpactTime(float battingSpeed) {
        // Faster swings hit sooner: the default 0.1 with battingSpeed 2 gives 0.05 s.
        return battingImpactTime / battingSpeed;
    }

    public void GetBattingSize(out Vector3 center, out Vector3 size) {
        center = Vector3.zero;
        foreach (Vector3 coor in coors) {
            center += coor;
        }
        // 0.25 divides by the four corners, so center is their mean.
        center *= 0.25f;

        // Starts large so the loop keeps the smallest distance from center on each axis, giving
        // half-extents. Corners at (±1, ±1) give center (0,0) and size (1,1); z stays 0.
        size = new Vector2(1000.0f, 1000.0f);
        foreach(Vector3 coor in coors) {
            if (size.x > Mathf.Abs(coor.x - center.x))
                size.x = Mathf.Abs(coor.x - center.x);
            if (size.y > Mathf.Abs(coor.y - center.y))
                size.y = Mathf.Abs(coor.y - center.y);
        }

        // Center is returned in world space; size stays local.
        center += this.transform.position;
    }

    void Start () {
        impact = GetComponent<Impact>();
        InitCharacter(Hitter.instance.character);

        // Disabled until Swing needs it.
        this.enabled = false;
    }

    public void InitCharacter(Character character) {
        trail = DMTransform.SerachChild(character.transform, "pivot_trail");
        foreach (Transform t in trail) {
            Xft.XWeaponTrail xTrail = t.GetComponent<Xft.XWeaponTrail>();
            xTrail.MyMaterial.shader = Shader.Find("Xffect/displacement/screen2");
            xTrail.Init();
        }

        anim = character.GetComponentInChildren<Animator>();
        // The animator is forced to step with physics and to animate off-screen; a different
        // setting is logged before being overridden.
        if (anim.updateMode != AnimatorUpdateMode.AnimatePhysics) {
            Debug.LogError("AnimatorUpdateMode:" + anim.updateMode);
        }
        anim.updateMode = AnimatorUpdateMode.AnimatePhysics;

        if (anim.cullingMode != AnimatorCullingMode.AlwaysAnimate) {
            Debug.LogError("AnimatorCullingMode:" + anim.cullingMode);
        }
        anim.cullingMode = AnimatorCullingMode.AlwaysAnimate;
    }

    public void ReadyBatting() {
        // While DelaySwing is waiting, ready and swing requests are ignored.
        if (IsDelaySwing) {
            return;
        }

        anim.speed = 1.0f;
        anim.SetBool("Ready", true);

        EndEffect();
    }

    public void EndEffect() {
        anim.speed = 1.0f;
        foreach (Transform t in trail) {
            t.GetComponent<Xft.XWeaponTrail>().StopSmoothly(0.5f);
        }
    }

    bool IsDelaySwing;
    public IEnumerator DelaySwing(Vector2 areaAlpha, float battingSpeed, CapsuleCollider batColl, Hitter.CallbackHitterState callback) {
        IsDelaySwing = true;
        Hitter.instance.Ready(true);

        // Waits frame by frame until the animator leaves the hitter idle state, then swings with
        // the original arguments.
        while (anim.GetCurrentAnimatorStateInfo(0).nameHash == Hitter.instance.idleHash) {
            yield return null;
        }

        IsDelaySwing = false;
        Swing(areaAlpha, battingSpeed, batColl, callback);
    }

    public void Swing(Vector2 areaAlpha, float battingSpeed) {
        // Cancels an EndEffect still pending from an earlier swing, so it cannot stop the trails
        // just activated.
        CancelInvoke("EndEffect");
        foreach (Transform t in trail) {
            t.GetComponent<Xft.XWeaponTrail>().Activate();
        }

        anim.speed = battingSpeed;
        anim.SetBool("Stop", false);
        anim.SetTrigger("Batting");
        anim.SetBool("Ready", false);
        anim.SetFloat("Right", areaAlpha.x);
        anim.SetFloat("Up", areaAlpha.y);
    }

    static public void HitCheck(_Ball _ball, float impactTime, float battingSpeed, CapsuleCollider batColl, Hitter.CallbackHitterState callback) {
        _ball.ballThrow.StartCoroutine(
                _ball.ballThrow.CaclImpactBallPosition(impactTime, delegate (Vector3 VEC3) {
                    BoxCollider con2 = StrikeZone.instance.GetComponent<Collider>() as BoxCollider;
                    float sizeZ = con2.size.z * 0.5f;
                    float centerZ = con2.transform.position.z;
                    float minZ = centerZ - sizeZ;
                    float maxZ = centerZ + sizeZ;
                    // The predicted ball lies outside the zone's depth, so this is a whiff, with
                    // ratioY -1 below minZ and 1 above maxZ.
                    if (VEC3.z < minZ || VEC3.z > maxZ) {
                        if (callback != null) { callback(Hitter.eState.Whiff, new Hitter.Swing(TouchArea.instance.areaAlpha, battingSpeed, VEC3, VEC3.z < minZ ? -1 : 1)); }
                        return;
                    }

                    SphereCollider ballColl = _ball.ballTM.GetComponent<Collider>() as SphereCollider;
                    float oldRadius = batColl.radius;
                    float oldHeight = batColl.height;
                    // Growing the capsule by the ball radius turns the ball-versus-bat overlap
                    // into a single ray test. The original sizes are restored on both exit paths.
                    batColl.radius += ballColl.radius;
                    batColl.height += ballColl.radius * 2.0f;

                    Vector3 targetOffset = StrikeZone.instance.targetObj.transform.position;
                    // Maps depth inside the zone to -1..1: centerZ 0, half-depth 0.5 and ball z
                    // 0.25 give 0.5.
                    float ratioY = (VEC3.z - centerZ) / sizeZ;

                    // The ray starts 5 units along +z from the strike target and travels 10 toward
                    // -z, spanning 5 units on either side of it.
                    Ray ray = new Ray(new Vector3(targetOffset.x, targetOffset.y, targetOffset.z + 5.0f), Vector3.back);
                    RaycastHit hitInfo;
                    if (batColl.Raycast(ray, out hitInfo, 10.0f) == false) {
                        batColl.radius = oldRadius;
                        batColl.height = oldHeight;

                        if (callback != null) { callback(Hitter.eState.Whiff, new Hitter.Swing(TouchArea.instance.areaAlpha, battingSpeed, VEC3, ratioY)); }
                        return;
                    }

                    batColl.radius = oldRadius;
                    batColl.height = oldHeight;

                    Transform batCollTM = batColl.transform;
                    Vector3 hitPos = batCollTM.worldToLocalMatrix.MultiplyVector(hitInfo.point);

                    Vector3 hitBallPos = hitPos - (batCollTM.worldToLocalMatrix.MultiplyVector(batColl.bounds.center));
                    // Contact offset in the bat's local frame, scaled by bat height plus radius
                    // along x and by radius along z; x and z become the hit point's x and y.
                    hitBallPos.x /= batColl.height + batColl.radius;
                    hitBallPos.z /= batColl.radius;

                    Vector3 hitPoint = new Vector3(hitBallPos.x, hitBallPos.z, 0.0f);

                    Vector3 hitCoor = VEC3;
                    // Keeps the ball's x and y but sets depth just beyond the bat radius.
                    hitCoor.z = Hitter.instance.character.batCollider.radius + 0.1f;

                    if (callback != null) { callback(Hitter.eState.Hit, new Hitter.Swing(TouchArea.instance.areaAlpha, battingSpeed, hitCoor, hitPoint, hitInfo.normal, _ball.ballTM.position.z, ratioY)); }
                    return;
                }));
    }

    public void Swing(Vector2 areaAlpha, float battingSpeed, CapsuleCollider batColl, Hitter.CallbackHitterState callback) {
        if (IsDelaySwing) {
            return;
        }

        this.enabled = true;

        Swing(areaAlpha, battingSpeed);

        _BallData ballData = _BallData.instance;
        Transform ballTM = ballData.transform;

        bool IsBalling = false;

        float impactTime = GetBattingImpactTime(battingSpeed);

        foreach (Transform t in ballTM) {
            _Ball _ball = t.GetComponent<_Ball>();
            // Only balls with an active throw are tested.
            if (_ball.ballThrow == null || !_ball.ballThrow.IsThrowActive) {
                continue;
            }

            IsBalling = true;
            HitCheck(_ball, impactTime, battingSpeed, batColl, delegate (Hitter.eState STATE, object SWING) {
                Hitter.Swing _swing = SWING as Hitter.Swing;

                switch (STATE) {
                    case Hitter.eState.Whiff:
                        impact.ImpactWhiff(_swing.hitBallPos, _swing.ratioY);
                        this.Invoke("EndEffect", impactTime);
                        break;

                    case Hitter.eState.Hit:
                        impact.ImpactBall(_swing.hitBallPos, _swing.hitPoint, _swing.hitNormal, _swing.ratioY, _ball);
                        this.Invoke("EndEffect", impactTime);
                        // A hit disables this component and deactivates the throw, so this ball is
                        // not checked again.
                        this.enabled = false;
                        _ball.ballThrow.IsThrowActive = false;
                        break;
                }

                if (callback != null) { callback(STATE, SWING); }
                return;
            });
        }

        // No ball in flight: reports Empty at once, ends the effect after the impact time, and
        // disables the bat follow for that long.
        if (!IsBalling) {
            if (callback != null) { callback(Hitter.eState.Empty, null); }
            this.Invoke("EndEffect", impactTime);
            FallowBat.instance.SetDisable(impactTime);
            
            this.enabled = false;
        }
    }
}
