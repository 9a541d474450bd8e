/*
 * Builds a catcher's look from one JSON record: its hair and skin colors go to the shared
 * DMRender, and its listed parts become fbx paths that Character.CombineFbx merges into one
 * skinned mesh. LoadCatcherFromID looks the record up by id, instantiates the prefab picked by the
 * record's "type" and runs that build. Start runs the build only for a catcher that has no record
 * yet, reading the "chtchers" table. The stored record's "type" also picks the animator
 * controller, so SetCatchingController and SetShopController need the build to have run first.
 */
using UnityEngine;
using DMSimpleJSON;
using System.Collections.Generic;

public class Catcher : MonoBehaviour {

	/// <summary>
	/// Hashes of full state paths in the Catching layer, computed once when the class loads.
	/// </summary>
	static public int	idleHash = Animator.StringToHash ("Catching.idle");
	static public int	readyHash = Animator.StringToHash ("Catching.ready");
	static public int	catchingHash = Animator.StringToHash ("Catching.catching");


	[HideInInspector]
	public	JSONNode	catcherJson = null;

	public Transform pivotBall;

	/// <summary>
	/// Values between prev and max drive the color loop; each name plus "Color" is the JSON key and
	/// the bare name is the shader color name, e.g. hair reads "hairColor".
	/// </summary>
	public enum eColor{
		prev=-1,
		hair,
		skin,
		max
	}
	
	/// <summary>
	/// Order must match the record's "parts" array: entry 0 is face, 1 is over, and so on; names
	/// become folder names.
	/// </summary>
	public enum ePart{
		prev=-1,
		face,
		over,
		under,
		hand,
		max
	}

	public string id = "h00";
	void Start () {
		if (catcherJson == null) {
			// LoadCatcherFromID sets the record right after instantiating, before Start runs, so
			// this fallback is skipped for it.
			CreateChtcher (Tables.instance.GetData ("chtchers")[id]);
		}
	}

	public void UpdateCellTexture() {
		DMRender.instance.SetCellTexture (this.GetComponent<Renderer> ().materials);
	}

	public void CreateChtcher(JSONNode json){
		// Stored even when the combine component is missing, so the controller methods can still
		// read "type".
		this.catcherJson = json;

		DMCombineSkinnedMeshes dmCombine = GetComponent<DMCombineSkinnedMeshes>();

		if (dmCombine == null)
			return;

		DMRender render = DMRender.instance;
		for (eColor i = eColor.prev + 1; i < eColor.max; i++) {
			string key = i.ToString ();
			
			JSONNode colorNode = json [key + "Color"];
			// Each color is three strings parsed with the invariant culture so "0.5" reads the
			// same in every locale; alpha is fixed at 1.
			Color color = new Color (
				              float.Parse ((string)colorNode [0], System.Globalization.CultureInfo.InvariantCulture),
				              float.Parse ((string)colorNode [1], System.Globalization.CultureInfo.InvariantCulture),
				              float.Parse ((string)colorNode [2], System.Globalization.CultureInfo.InvariantCulture),
				              1f);
			render.SetColorFromShaderString (i.ToString (), color);
		}

		ePart part = ePart.prev;
		List<string> paths = new List<string>();


		foreach (JSONNode node in json ["parts"].Childs) {
			// Advanced before the empty check so an empty entry still uses its slot: parts
			// ["f1","","u1"] give face/f1 and under/u1.
			part++;
			if (string.IsNullOrEmpty (node.Value)) 
				continue;
			
			// For example part over with value "o2" gives "Assets/Objects/Catcher/over/o2/o2.fbx".
			paths.Add (string.Format ("Assets/Objects/Catcher/{0}/{1}/{1}.fbx", part.ToString (), node.Value));
		}
		
		Character.CombineFbx (transform, render, dmCombine, paths.ToArray ());
	}

	public void SetCatchingController(){
		Animator animator = GetComponent<Animator> ();
		if (animator.runtimeAnimatorController != null) {
			if (animator.runtimeAnimatorController.name.Contains ("catching"))
				return;
		}
		
		// For example type "1" loads "Animation/Catcher/catching1"; the name check above skips the
		// load when a catching controller is already set.
		animator.runtimeAnimatorController = Resources.Load ("Animation/Catcher/catching" + catcherJson ["type"].Value) as RuntimeAnimatorController;
	}

	public void SetShopController(){
		
		Animator animator = GetComponent<Animator> ();
		if (animator.runtimeAnimatorController != null) {
			if (animator.runtimeAnimatorController.name.Contains ("shop"))
				return;
		}
		
		animator.runtimeAnimatorController = Resources.Load ("Animation/Catcher/shop" + catcherJson ["type"].Value) as RuntimeAnimatorController;
		
	}

	static public GameObject LoadCatcherFromID(string id, DMInstantiate inst)
	{
		JSONNode node = Tables.instance.catcherJson [id];
		// Type "2", for example, gives "Assets/Objects/Catcher/Common/catcher2.prefab".
		string path =string.Format("Assets/Objects/Catcher/Common/catcher{0}.prefab",node["type"].Value);
		
		DMAssetObject dmAsset = FB2Resources.assetMng.LoadAsset<DMAssetObject> (path);
		DMGameObject dmObject = (DMGameObject)dmAsset.Instantiate ();

		Catcher catcher = dmObject.GetComponent<Catcher> ();
		catcher.id = id;
		catcher.CreateChtcher (node);

		if(inst != null)
			inst.Set(dmObject.transform);
		
		return dmObject.gameObject;		
	}
}
