/*
 * Judges where a batted ball lands from field markers. Start waits until "/Ground" exists, builds
 * foul-line planes and a foul circle from its children, then hides those markers. InitScene builds
 * homerun planes from the Fence children. CaclJudgment tests the foul lines, then the foul circle,
 * then the fence, and otherwise returns "single". InitPlayer adds a Player component to whichever
 * side NetData's player controls and gives each side its character.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameScene : MonoBehaviour {
    public static GameScene     instance;

    Plane[]     foulPlanes;
    Plane[]     homerunPlanes;
    Vector3     foulCycleCenter;
    float       foulCycleSqrRadius;
    void Awake()
    {
        instance = this;
    }
	// Use this for initialization
	IEnumerator Start () {
        SoundList.CreateSoundList();

        GameObject  groundGo = GameObject.Find("/Ground");
        // The ground may appear after this scene starts, so this polls once per frame. foulPlanes
        // stays null until this finishes, and CaclJudgment and CheckFoul index it.
        while ( groundGo == null )
        {
            yield return null;
            groundGo = GameObject.Find("/Ground");
        }

        Transform   groundTM = groundGo.transform;
        Transform   foulLeft = groundTM.FindChild("FoulLineLeft");
        Transform   foulRight = groundTM.FindChild("FoulLineRight");
        // If either foul line is missing the array is empty, so no foul-line test happens.
        foulPlanes = (foulLeft && foulRight) ? new Plane[] {
            new Plane(foulLeft.forward, foulLeft.position),
            new Plane(foulRight.forward, foulRight.position)
        } : new Plane[0];

        SphereCollider  foulSphere = groundTM.FindChild("FoulCycle").GetComponent<SphereCollider>();
        foulCycleCenter = foulSphere.bounds.center;
        // Squared so the circle test can compare against sqrMagnitude without a square root.
        foulCycleSqrRadius = foulSphere.radius * foulSphere.radius;

        foulSphere.gameObject.SetActive(false);
        if (foulLeft) foulLeft.gameObject.SetActive(false);
        if (foulRight) foulRight.gameObject.SetActive(false);
	}

    public string CaclJudgment(Vector3 ballPosition)
    {
        for (int i = 0; i < foulPlanes.Length; ++i)
        {
            // A negative distance means the ball is on the side opposite the line's forward
            // direction.
            if (foulPlanes[i].GetDistanceToPoint(ballPosition) < 0)
                return "foul";
        }
        // Matching the ball's height makes the test horizontal only. With center (0,0,0), radius 5
        // (25 squared) and ball (3,10,3), the offset is (3,0,3), 18 < 25, so "foul".
        foulCycleCenter.y = ballPosition.y;
        if ((ballPosition - foulCycleCenter).sqrMagnitude < foulCycleSqrRadius)
            return "foul";

        // Null until InitFence runs; before that no ball is judged a homerun.
        int leng = (homerunPlanes != null) ? homerunPlanes.Length : 0;
        for (int i = 0; i < leng; ++i)
        {
            if (homerunPlanes[i].GetDistanceToPoint(ballPosition) < 0)
                return "homerun";
        }
        return "single";
    }

    /// <summary>
    /// Tests only the foul lines, not the foul circle.
    /// </summary>
    public bool CheckFoul(Vector3 ballPosition)
    {
        for (int i = 0; i < foulPlanes.Length; ++i)
        {
            if (foulPlanes[i].GetDistanceToPoint(ballPosition) < 0)
                return true;
        }
        return false;
    }

    public void InitPlayer(bool IsPlayerHitter)
    {
        NetData     netData = NetData.instance;

        GameObject playerCharacter = netData.playerData.character;
        GameObject enemyCharacter = netData.enemyData.character;
        // The opponent's catcher object is hidden in both cases.
        netData.enemyData.catcher.SetActive(false);

        GameObject goHitter = Hitter.instance.gameObject;
        GameObject goPitcher = Pitcher.instance.gameObject;

        goHitter.gameObject.SetActive(true);
        goPitcher.gameObject.SetActive(true);
        if (IsPlayerHitter)
        {
            // The Player component goes on the side the local player controls. Init gets that side
            // first and the opposing side second.
            Player
                plyHitter = goHitter.AddComponent<Player>();
            plyHitter.Init(Hitter.instance, Pitcher.instance);

            Pitcher.instance.SetCharacter(enemyCharacter);
            Hitter.instance.SetCharacter(playerCharacter);
        }
        else
        {
            Player
                plyPitcher = goPitcher.AddComponent<Player>();
            plyPitcher.Init(Pitcher.instance, Hitter.instance);
            
            Pitcher.instance.SetCharacter(playerCharacter);
            Hitter.instance.SetCharacter(enemyCharacter);
        }
    }

    public void InitScene()
    {
        Pitcher.instance.Init();
        Hitter.instance.Init();

        Player.instance.SetControlZone();

        GameLight.instance.SetLight(GameObject.FindGameObjectWithTag("MainLight").GetComponent<Light>());
        InitFence();
        _BallData.instance.InitScene();
    }

    void InitFence()
    {
        Transform   tmFence = GameObject.FindGameObjectWithTag("Fence").transform;
        // One plane per fence child, facing the child's forward direction.
        homerunPlanes = new Plane[tmFence.childCount];
        for( int i = 0; i < homerunPlanes.Length; ++i )
        {
            Transform   tmChild = tmFence.GetChild(i);
            homerunPlanes[i] = new Plane(tmChild.forward, tmChild.position);
        }
    }
}
