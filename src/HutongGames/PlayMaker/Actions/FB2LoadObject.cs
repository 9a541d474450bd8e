/*
 * Spawns a character, bat or catcher object from either a player JSON entry or a raw ID, places
 * it, and stores it in storeObject. Placement starts from a default DMInstantiate. When replace is
 * set and an object is stored, the stored object's transform is used and that object is destroyed.
 * Parent, spawn point, position, spawn rotation or rotation, when any is set, then override that
 * placement. After creation, the resolved transform values are applied and the object can be kept
 * across scene loads.
 */
using System.Linq;
using DMSimpleJSON;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("FB2")]
    [Tooltip("Character Stat")]
    public class FB2LoadObject : FsmStateAction
    {
        public enum eFrom
        {
            CharactersKey,
            BatKey,
            CatcherKey,
            CharacterID,
            BatID,
            CatcherID
        }

        public eFrom valueType;

        [RequiredField] public FsmString valueJs;

        public FsmBool replace;

        public FsmBool dontDestroyOnLoad;

        public FsmGameObject parent;

        [Tooltip("Optional Spawn Point.")] public FsmGameObject spawnPoint;

        [Tooltip("Position. If a Spawn Point is defined, this is used as a local offset from the Spawn Point position.")]
        public FsmVector3 position;

        [Tooltip("Optional Spawn Rotation.")] public FsmGameObject spawnRotation;

        [Tooltip("Rotation. NOTE: Overrides the rotation of the Spawn Point.")]
        public FsmVector3 rotation;

        [UIHint(UIHint.Variable)] [Tooltip("Optionally store the created object.")]
        public FsmGameObject storeObject;

        public override void Reset()
        {
            valueType = eFrom.CharactersKey;
            valueJs = "/DB/user/characters/0";
            storeObject = null;
            replace = true;
            parent = null;
            dontDestroyOnLoad = false;
            spawnPoint = null;
            spawnRotation = null;
            position = new FsmVector3() { UseVariable = true };
            rotation = new FsmVector3() { UseVariable = true };
        }

        //ユーザー情報から装備したキャラを生成
        //情報は仮
        public override void OnEnter()
        {
            string valueStr = valueJs.Value;
            JSONNode json = JsonPlaymaker.GetJsonFromKey(valueStr, Fsm);
            // When the path resolves to nothing, the path text itself is used as the ID, so the ID
            // modes accept a literal ID.
            string IDstr = json == null ? valueJs.Value : json.Value;
            DMInstantiate inst = new DMInstantiate();

            // storeObject.Value is tested through Unity's object truthiness, so a destroyed stored
            // object counts as absent.
            if (replace.Value && storeObject.Value)
            {
                Transform storeTrans = storeObject.Value.transform;
                inst.parent = storeTrans.parent;
                inst.coor = storeTrans.position;
                inst.angle = storeTrans.rotation;
                inst.scale = storeTrans.localScale;
                // The old object is detached before destruction so it stops being a child of the
                // parent the new object takes over.
                storeObject.Value.transform.parent = null;
                DMScene.DestroyOnScene(storeObject.Value);
            }

            // Any placement input rebuilds the placement from parent, position and angle; an unset
            // parent keeps the one taken from the replaced object.
            if (parent.Value != null || spawnPoint.Value != null || !position.IsNone || spawnRotation.Value != null ||
                !rotation.IsNone)
            {
                inst = new DMInstantiate(
                    parent.Value != null ? parent.Value.transform : inst.parent, GetSpawnPoint(inst.coor),
                    GetSpawnAngle(inst.angle));
            }

            GameObject created = null;
            switch (valueType)
            {
                case eFrom.CharactersKey:
                    // The node returned for depth 2 above valueStr must hold a "bats" collection
                    // keyed by the character's "bat" value.
                    JSONNode user = JsonPlaymaker.GetJsonParentFromKey(valueStr, 2, Fsm);
                    string batID = user["bats"][json["bat"].Value]["id"].Value;
                    created = Character.LoadCharacterFromID(json["id"], batID, null, json);
                    created.GetComponent<Character>().SetController(Athlete.eAthlete.menu);
                    break;
                case eFrom.BatKey:
                    created = Character.LoadBat(json["id"], null);
                    break;
                case eFrom.CatcherKey:
                    created = Catcher.LoadCatcherFromID(json["id"], null);
                    created.GetComponent<Catcher>().SetShopController();
                    break;
                case eFrom.CharacterID:
                    created = Character.LoadCharacterFromID(IDstr, null, null, null);
                    created.GetComponent<Character>().SetController(Athlete.eAthlete.menu);
                    break;
                case eFrom.BatID:
                    created = Character.LoadBat(IDstr, null);
                    break;
                case eFrom.CatcherID:
                    created = Catcher.LoadCatcherFromID(IDstr, null);
                    created.GetComponent<Catcher>().SetShopController();
                    break;
            }

            // CharactersKey with a non-object value leaves created null here.
            Transform createTrans = created.transform;
            createTrans.parent = inst.parent;
            createTrans.position = inst.coor;
            createTrans.rotation = inst.angle;
            createTrans.localScale = inst.scale;

            storeObject.Value = created;

            if (dontDestroyOnLoad.Value)
            {
                DMScene.DontDestroyOnScene(created);
            }

            Finish();
        }

        //生成位置と生成角度取得
        private Vector3 GetSpawnPoint(Vector3 src)
        {
            // Four cases: neither set returns src; position only is an absolute world position;
            // spawn point only uses its world position; both add position as an unrotated world
            // offset, e.g. spawn (1,0,0) plus (0,2,0) gives (1,2,0).
            if (spawnPoint.Value == null && position.IsNone) return src;
            if (spawnPoint.Value == null) return position.Value;
            if (position.IsNone) return spawnPoint.Value.transform.position;
            return spawnPoint.Value.transform.position
                   + position.Value;
        }

        /// <summary>
        /// With both set, Euler angles are summed, e.g. a spawn yaw of 90 plus rotation (0,30,0)
        /// gives yaw 120; rotation alone replaces the angle outright.
        /// </summary>
        private Quaternion GetSpawnAngle(Quaternion src)
        {
            if (spawnRotation.Value == null && rotation.IsNone) return src;
            if (spawnRotation.Value == null) return Quaternion.Euler(rotation.Value);
            if (rotation.IsNone) return spawnRotation.Value.transform.rotation;
            return Quaternion.Euler(spawnRotation.Value.transform.eulerAngles
                                    + rotation.Value);
        }
    }
}
