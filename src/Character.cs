/*
 * Builds and equips a player character. LoadCharacterFromID falls back to "h00" and "bat01" for
 * unknown ids, instantiates a prefab picked by the first letter of the record's "type", attaches
 * an optional costume record, then runs InitCharacter and InitBat in that order. InitCharacter
 * applies colors and part meshes, letting the costume override the record per part and per color,
 * combines them through CombineFbx, then finds the bat and ball pivots. equipPivot stays null
 * until then, and GetPivot and Init run both steps on first use. Bat and ball live as children of
 * those pivots, which Equip, ChangeBat, ShowBat, ShowBall and EquipThrowBall swap or toggle.
 */
using UnityEngine;
using System.Collections.Generic;
using DMSimpleJSON;

public class Character : MonoBehaviour {
	[HideInInspector]
	private Transform[]				equipPivot = null;
	
	public string					chaID		= "h00";
	public string					batID		= "bat01";
	
	[HideInInspector]
	public JSONNode					costumeJson = null;
	
	public enum eColor{
		prev=-1,
		hair,
		skin,
		max
	}
	
	public enum ePart{
		prev=-1,
		face,
		hair,
		over,
		under,
		hand,
		shoes,	
		band,	
		back,
		glasses,
		mask,
		max
	}	
	
	public enum eEquip{
		prev=-1,
		bat,
		ball,
		max
	}
	
	public Transform GetPivot(eEquip ePivot)
	{
		if (equipPivot == null) {
			InitCharacter();
			InitBat();
		}
		
		return equipPivot[(int)ePivot];		
	}
	
	public GameObject GetEquip(eEquip ePivot)
	{
		Transform pivot = GetPivot(ePivot);
		// The equipped object is the pivot's first child; null when the pivot is empty.
		return pivot.childCount > 0 ? pivot.GetChild(0).gameObject : null;
	}		
	
	public void Init()
	{
		if (equipPivot == null) {
			InitCharacter();
			InitBat();
		}
	}
	
	// Use this for initialization
	void Start () {
		Init();
	}
	
	/// <summary>
	/// A costume entry at the same part index wins when it is non-empty, not the text "null", and
	/// the asset exists; otherwise the record's value is used, and an empty one returns null so the
	/// part is skipped. Costume "c3" with format ".../over" gives ".../over/c3/c3.fbx".
	/// </summary>
	private  string CostumeCheckPart(ePart part, string src, string format)
	{
		if(costumeJson != null)
		{
			string path = costumeJson["parts"][(int)part].Value;
			if(!string.IsNullOrEmpty( path) && path != "null")
			{
				path = string.Format("{0}/{1}/{1}.fbx", format, path);
				if(DMAssetManager.instance.IsAsset(path))
				{
					return path;
				}
			}
		}
		
		if(string.IsNullOrEmpty(src))
			return null;
		
		src = string.Format("{0}/{1}/{1}.fbx", format, src);	
		return src;		
	}
	
	/// <summary>
	/// Replaces the whole color array, and only when the costume has that key.
	/// </summary>
	private JSONNode CostumeCheckColor(string colorStr, JSONNode src)
	{
		if(costumeJson == null)
			return src;
		
		if(!costumeJson.AsObject.ContainsKey( colorStr))
			return src;
		
		return costumeJson[colorStr];
	}		
	
	
	public void UpdateCellTexture() {
		DMRender.instance.SetCellTexture (this.GetComponent<Renderer> ().materials);
		DMRender.instance.SetKeyMaterial (GetEquip (eEquip.bat).GetGameObject (), "bat");
		DMRender.instance.SetKeyMaterial (GetEquip (eEquip.ball).GetGameObject (), "ball");
	}
	
	public void Equip(eEquip equip, GameObject obj)
	{
		// Whatever was attached is destroyed first; a null obj leaves the pivot empty.
		DMTransform.DestroyAllChilds (equipPivot [(int)equip]);
		if (obj) {
			DMTransform.SetChild (equipPivot [(int)equip], obj.transform, Vector3.zero, Quaternion.identity);
		}
	}	
	
	public void InitCharacter()
	{
		if(string.IsNullOrEmpty(chaID))
			return;
		
		DMCombineSkinnedMeshes dmCombine = this.GetComponent<DMCombineSkinnedMeshes> ();
		
		if (dmCombine == null)
			return;
		
		JSONNode json = Tables.instance.chaJson [chaID];
		DMRender render = DMRender.instance;
		
		for (eColor i = eColor.prev + 1; i < eColor.max; i++) {
			string key = i.ToString ()+"Color";
			
			JSONNode colorNode = CostumeCheckColor( key, json [key]);
			Color color = new Color (
				float.Parse ((string)colorNode [0], System.Globalization.CultureInfo.InvariantCulture), 
				float.Parse ((string)colorNode [1], System.Globalization.CultureInfo.InvariantCulture),
				float.Parse ((string)colorNode [2], System.Globalization.CultureInfo.InvariantCulture), 1f);
			render.SetColorFromShaderString (i.ToString (), color);
		}
		
		// Folder comes from the lowercased first character of "type": a type starting with "A"
		// gives "assets/objects/charactera".
		string strChaFolderPath = "assets/objects/character" + json ["type"].Value.ToLower()[0];

		
		JSONArray nodeParts = json ["parts"].AsArray;
		List<string> paths = new List<string>();
		
		
		ePart part = ePart.prev;
		
		// 전체 파트
		for (int i = 0; i <(int) ePart.max; i++) {
			part++;
			string tmpPath = CostumeCheckPart( part, nodeParts[i].Value, string.Format("{0}/{1}",strChaFolderPath, part.ToString())); 
			
			if(string.IsNullOrEmpty( tmpPath))
				continue;
			paths.Add(tmpPath);			
		}		
		
		// A costume "tattoo" array replaces the record's.
		JSONArray tattoos = costumeJson != null && costumeJson.AsObject.ContainsKey("tattoo") ? costumeJson["tattoo"].AsArray : json["tattoo"] as JSONArray;
		if(tattoos != null)	{	// Tattoo을 교체 
			List<string> replaceTex = DMMaterial.replaceTexture;

			// The array holds pairs: a texture name, then a tattoo file. ["body","t1"] adds
			// "body.png" and the GUID of ".../common/tattoo/t1.png".
			for(int i=0;i<tattoos.Count;i+=2)
			{
				replaceTex.Add((string)tattoos[i]+".png");
				replaceTex.Add(FB2Resources.assetMng.GetAssetGUID( string.Format("{0}/common/tattoo/{1}.png", strChaFolderPath, tattoos[i+1].Value)));
			}
			
			try {
				CombineFbx (transform, render, dmCombine, paths.ToArray());         
			} finally {
				// replaceTexture is shared, so it is filled only for this one combine and emptied
				// right after it, even when the combine fails.
				replaceTex.Clear();
			}
		}
		else
			CombineFbx (transform, render, dmCombine, paths.ToArray ());         
		
		
		// Pivots are looked up by name under this transform after the combine.
		equipPivot = new Transform[2];
		
		for(eEquip equip = eEquip.prev + 1; equip<eEquip.max; equip++)
		{
			string str = equip.ToString ();
			// Left-handed characters hold the ball at "pivot_ballLeft"; the bat always uses
			// "pivot_bat".
			if(equip == eEquip.ball && json["hand"].Value=="left")
				equipPivot[(int)equip] = DMTransform.SerachChild( transform, string.Format("pivot_{0}Left",str)); 
			else
				equipPivot[(int)equip] = DMTransform.SerachChild( transform, "pivot_"+str);			
		}		
		
		// Loads the eff object and points its "FSM" machine's "character" variable at this
		// character.
		if (json.AsObject.ContainsKey ("eff")) { // 전투력이 강한 친구들은 눈에 특별한 효과가 있어서 해당 eff 파일과 연동해준다.
			GameObject asset = FB2Resources.LoadGameObject(json["eff"].Value, null);
			PlayMakerFSM fsm = PlayMakerFSM.FindFsmOnGameObject(asset, "FSM");
			fsm.FsmVariables.GetFsmGameObject("character").Value = this.gameObject;
		}
		
		name = chaID;
	}
	
	public void InitBat()
	{
		// Needs equipPivot, so it must follow InitCharacter; an empty batID leaves the bat pivot
		// empty.
		if(!string.IsNullOrEmpty( batID))
			LoadBat(batID, new DMInstantiate(equipPivot[(int)eEquip.bat], Vector3.zero, Quaternion.identity));
	}
	
	public void InitBall()
	{
		// A ball is created only when the pivot is empty, but the key material is applied to the
		// first child either way.
		if (equipPivot [(int)eEquip.ball].childCount == 0) {
			Equip(eEquip.ball, DMScene.InstantiateOnScene(_BallData.instance.ballMesh));
		}
		DMGameObject ball = equipPivot[(int)eEquip.ball].GetChild(0).gameObject.GetGameObject();
		DMRender.instance.SetKeyMaterial(ball, eEquip.ball.ToString());
	}
	
	public void ShowBat (bool IsShow) {
		if (IsShow) {
			// The bat is reloaded only when the pivot is empty; showing and hiding toggle the
			// pivot, so anything attached goes with it.
			if (equipPivot [(int)eEquip.bat].childCount == 0){
				InitBat();
			}
			equipPivot [(int)eEquip.bat].gameObject.SetActive (true);
		} else {
			equipPivot [(int)eEquip.bat].gameObject.SetActive (false);
		}
	}
	
	public void ShowBall (bool IsShow) {
		if (IsShow) {
			if (equipPivot [(int)eEquip.ball].childCount == 0){
				InitBall();
			}
			equipPivot [(int)eEquip.ball].gameObject.SetActive (true);
		}
		else {
			equipPivot [(int)eEquip.ball].gameObject.SetActive (false);
		}
	}
	
	public void ChangeBat(string _batID)
	{
		// The old bat is destroyed first so the new one becomes the pivot's first child.
		DMTransform.DestroyAllChilds( equipPivot[(int)eEquip.bat]);
		batID = _batID;
		InitBat();
	}
	
	private CapsuleCollider _batCollider;
	[HideInInspector]
	public CapsuleCollider batCollider
	{
		get{
			if(_batCollider == null)
			{
				// Read from the bat pivot's own collider, not the bat object's; the as-cast leaves
				// null for a non-capsule collider, and a null result is looked up again on the
				// next access.
				_batCollider = (Collider)GetPivot(eEquip.bat).GetComponent<Collider> () as CapsuleCollider; 
			}
			
			return _batCollider;
		}
	}
	
	public void SetController(Athlete.eAthlete athlete){
		JSONNode json = Tables.instance.chaJson[chaID];
		string type = (string)json ["type"];
		if (string.IsNullOrEmpty (type))
			return;
		
		
		Animator animator = GetComponentInChildren<Animator> ();
		if (animator.runtimeAnimatorController != null){
			// A controller whose lowercased name already contains the athlete name is kept.
			string name = animator.runtimeAnimatorController.name.ToLower();
			if(name.Contains( athlete.ToString()))
				return;
		}
		
		// Type starting with "A", pitcher, left hand gives
		// "Animation/CharacterA/controlpitcherLeft"; the first letter keeps its case here.
		string str = "Animation/Character"+type[0]+"/control"+athlete.ToString();
		if(athlete == Athlete.eAthlete.pitcher && json ["hand"].Value == "left")
			str +="Left";
		animator.runtimeAnimatorController = Resources.Load<RuntimeAnimatorController>(str);
	}
	
	public void EquipThrowBall(Transform ball){
		Transform p = equipPivot[(int)eEquip.ball];
		// The held ball is hidden, not destroyed, before the thrown ball is parented at the
		// pivot's origin.
		if(p.childCount > 0)
			p.GetChild(0).gameObject.SetActive(false);
		
		DMTransform.SetChild(p, ball, Vector3.zero, Quaternion.identity);
	}  
	
	static public GameObject LoadCharacterFromID(string chaID, string batID, DMInstantiate inst, JSONNode costume){
		try {
			JSONClass jo = Tables.instance.chaJson.AsObject;
			if ( !jo.ContainsKey( chaID)) 
				chaID = "h00";
			
			// An empty batID stays empty, so the character gets no bat; only unknown non-empty ids
			// fall back to "bat01".
			if(!string.IsNullOrEmpty( batID))
				if (!Tables.instance.batJson.AsObject.ContainsKey (batID)) 
					batID = "bat01";
			
			JSONNode json = jo[chaID];
			string type = (string)json ["type"];
			
			string strAssetPath = string.Format("assets/objects/character{0}/common/character.prefab", type[0]);
			
			DMAssetObject asset = FB2Resources.assetMng.LoadAsset<DMAssetObject>(strAssetPath);
			
			
			GameObject obj = asset.Instantiate().gameObject;
			
			Character character = obj.GetComponent<Character> ();
			character.chaID = chaID;
			character.batID = batID;
			
			// Set before InitCharacter so costume parts, colors and tattoos apply to this build.
			character.costumeJson = costume;
			
			character.InitCharacter();
			character.InitBat();
			
			if(json["hand"].Value=="left")
				character.GetComponent<PlayMakerFSM>().SendEvent("GAME / LeftHand");
			
			if(inst != null)
				inst.Set(obj.transform);
			return obj;
		} catch(System.Exception e){
			// Any failure in the steps above is logged with both ids, and the method returns null.
			Debug.LogError("LoadCharacterFromID:"+chaID+":"+batID+":msg:"+e.Message);			
		}
		
		return null;
	}
	static public GameObject LoadBat(string batID, DMInstantiate instance)
	{
		JSONClass jo = Tables.instance.batJson.AsObject;
		if ( !jo.ContainsKey( batID)) 
			batID = "bat01";
		
		string layer = Character.eEquip.bat.ToString ();
		// The string "bat" serves as the folder and the key-material name: obj "b5" gives
		// "Assets/Objects/bat/b5.prefab".
		string path = string.Format ("Assets/Objects/{0}/{1}.prefab", layer, (string)jo [batID] ["obj"]);
		
		DMAssetObject asset = FB2Resources.assetMng.LoadAsset<DMAssetObject> (path);
		
		DMGameObject go = instance == null ? asset.Instantiate () : asset.Instantiate (instance);
		
		// Only the root object's layer changes.
		go.gameObject.layer = LayerMask.NameToLayer ("Object");
		
		DMRender.instance.SetKeyMaterial(go, layer);
		
		go.ReallocMaterial ();
				
		return go.gameObject;		
	}
	
	static public void CombineFbx(Transform parent, DMRender dmRender, DMCombineSkinnedMeshes dmCombine, string[] paths)
	{
		_CombineFbx (parent, dmRender, dmCombine, paths);
	}
	
	static private void _CombineFbx(Transform parent, DMRender dmRender, DMCombineSkinnedMeshes dmCombine, string[] paths)
	{       
		// Texture streaming is turned off while the parts load and set back afterwards.
		bool stremable = DMMaterial.IsStremingTexture;
		DMMaterial.IsStremingTexture = false;
		
		List<DMMeshSkin.MeshSkin> meshSkins = new List<DMMeshSkin.MeshSkin>();
		
		foreach (string path in paths) {
			DMMeshSkin meshSkin = FB2Resources.assetMng.LoadAsset<DMMeshSkin> (path);
			
			// A part that fails to load is logged and skipped so the other parts still combine.
			if(meshSkin == null) {
				Debug.LogError("Load Part Error:"+path);
				continue;
			}
			
			DMMeshSkin.MeshSkinList meshList = meshSkin.mainObj as DMMeshSkin.MeshSkinList;
			
			// Each asset holds a list of mesh skins; all are joined in path order before one
			// combine call.
			meshSkins.AddRange (meshList.meshSkins);	
		}

		dmCombine.CombineMeshSkins (meshSkins.ToArray(), dmRender.sceneMaterialKeys);
		
		DMMaterial.IsStremingTexture = stremable;
	}
}
