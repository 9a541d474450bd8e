/*
 * These tests cover the asset manager, the resource loader and the scene builder, all working on
 * files written into a fresh persistent folder. Patched writes each entry's content under its
 * GUID, lists its path with GUID and type in DMAssetList.json and marks the GUID as patched. It
 * then rebuilds the shared manager so the list is read. The tests load by path or GUID, count
 * references, fetch textures from a local HTTP server, spawn prefabs and build scenes. They step
 * the engine wherever the work is deferred to a frame.
 */
using System.IO;
using System.Text;
using DMSimpleJSON;
using UnityEngine;
using Xunit;

public class AssetTests
{
	/// <summary>
	/// Patched assets in the persistent folder, as a patch leaves them: the asset list, the files
	/// by GUID and their patch records. Entries are (path, guid, type, content).
	/// </summary>
	static DMAssetManager Patched(string dir, params string[] entries)
	{
		JSONClass list = new JSONClass();
		// Entries come in groups of four: path, guid, type, content. A count that is not a
		// multiple of four indexes past the array.
		for (int i = 0; i < entries.Length; i += 4)
		{
			list[entries[i]]["guid"] = entries[i + 1];
			list[entries[i]]["type"] = entries[i + 2];
			File.WriteAllText(Path.Combine(dir, entries[i + 1]), entries[i + 3]);
			DMPatchManager.PatchDB.isPatch[entries[i + 1]] = "true";
		}
		File.WriteAllText(Path.Combine(dir, "DMAssetList.json"), list.ToString());
		DMAssetManager assets = FB2Resources.assetMng;
		// Rebuilt only after the files and list are written, so the manager reads this set of
		// assets.
		assets.ReBuild(false);
		return assets;
	}

	/// <summary>
	/// A prefab with a 1.5 s particle system, a disabled scale tween with a 0.5 s delay and a 2 s
	/// duration, and one child with a renderer.
	/// </summary>
	const string Box = "{\"name\":\"box\",\"components\":[{\"type\":\"ParticleSystem\",\"m_Duration\":1.5},{\"type\":\"TweenScale\",\"enabled\":false,\"delay\":0.5,\"duration\":2}],"
		+ "\"children\":[{\"name\":\"lid\",\"components\":[{\"type\":\"Renderer\"}]}]}";

	[Fact]
	public void AssetsLoadByPathOrGuidWithTheLanguageVariantFirst()
	{
		string dir = World.Fresh();
		DMAssetManager assets = Patched(dir,
			"ui/title.json", "t1", "json", "{\"t\":\"base\"}",
			"ui/title_en.json", "t1en", "json", "{\"t\":\"en\"}",
			"ui/note.txt", "n1", "txt", "hello",
			"ui/logo.png", "tex1", "png", "{\"type\":\"Texture2D\",\"name\":\"logo\"}");

		// Paths match without regard to case, and with "_en" the title_en.json variant is chosen
		// both by path and by the base GUID.
		DMAssetManager.language_code = "_en";
		Assert.Equal("{\"t\":\"en\"}", assets.LoadAsset<string>("UI/Title.json"));
		Assert.Equal("{\"t\":\"en\"}", assets.LoadAssetFromGUID<string>("t1"));
		// With "_jp", which has no variant here, the path load still yields the English text,
		// while LoadAssetJson on the base GUID returns the base file.
		DMAssetManager.language_code = "_jp";
		Assert.Equal("{\"t\":\"en\"}", assets.LoadAsset<string>("ui/title.json"));
		Assert.Equal("base", assets.LoadAssetJson("t1")["t"].Value);
		Assert.Equal("hello", assets.LoadAsset<string>("ui/note.txt"));
		Assert.Null(assets.LoadAsset<string>("ui/none.txt"));

		Assert.True(assets.IsAsset("UI/Logo.png"));
		Assert.Equal("tex1", assets.GetAssetGUID("UI/Logo.png"));
		// The path comes back as listed in lower case, and an unknown GUID gives null.
		Assert.Equal("ui/logo.png", assets.GetAssetPath("tex1"));
		Assert.Null(assets.GetAssetPath("missing"));
		// The texture's name comes from the asset's JSON content.
		Assert.Equal("logo", assets.LoadAsset<DMTexture>("ui/logo.png").texture.name);
	}

	[Fact]
	public void ReferencesAreCountedAndTheBundleUnloadedAtZero()
	{
		string dir = World.Fresh();
		DMAssetManager assets = Patched(dir, "ui/logo.png", "tex1", "png", "{\"type\":\"Texture2D\"}");
		DMTexture a = assets.LoadAssetFromGUID<DMTexture>("tex1");
		DMTexture b = assets.LoadAssetFromGUID<DMTexture>("tex1");
		Assert.Same(a.texture, b.texture);
		// Both loads share one texture, and the manager can map that object back to its GUID.
		Assert.Equal("tex1", assets.GetRefGUID(a.texture));

		// Releasing the same handle twice removes only its own reference, so b still holds the
		// texture after the frame.
		a.ReleaseObject();
		a.ReleaseObject();
		Engine.Step();
		Assert.Same(a.texture, assets.GetAssetObject<Texture>("tex1"));

		// With b released too and a frame stepped, the count reaches zero: the object is unloaded,
		// and a's texture compares equal to null.
		assets.AddReleaseList(b);
		Engine.Step();
		Assert.Null(assets.GetAssetObject<Texture>("tex1"));
		Assert.True(a.texture == null);

		// A release is applied only at the next frame, so a load in the same frame keeps the
		// texture alive.
		DMTexture c = assets.LoadAssetFromGUID<DMTexture>("tex1");
		c.ReleaseObject();
		DMTexture d = assets.LoadAssetFromGUID<DMTexture>("tex1");
		Assert.Same(c.texture, d.texture);
		Engine.Step();
		Assert.Same(d.texture, assets.GetAssetObject<Texture>("tex1"));
		Assert.True(d.texture != null);
	}

	[Fact]
	public void TexturesComeFromAUrlAResourcesPathOrAnAsset()
	{
		string dir = World.Fresh();
		Patched(dir, "ui/logo.png", "tex1", "png", "{\"type\":\"Texture2D\",\"name\":\"logo\"}");
		// The local server answers the URL loads; a missing file ends in an error.
		using (StaticServer server = new StaticServer())
		{
			server.files["pic.png"] = new byte[] { 1, 2, 3 };
			UITexture fromUrl = new GameObject("a").AddComponent<UITexture>();
			// A URL load finishes in the background, so the test steps until the texture arrives.
			FB2Resources.LoadTexture(server.url + "pic.png", fromUrl);
			Assert.True(World.StepUntil(() => fromUrl.mainTexture != null));

			UITexture fromResources = new GameObject("b").AddComponent<UITexture>();
			// A Resources path and an asset path both load at once, by name.
			FB2Resources.LoadTexture("Assets/Resources/ui/blank.png", fromResources);
			Assert.Equal("blank", fromResources.mainTexture.name);
			FB2Resources.LoadTexture("ui/logo.png", fromResources);
			Assert.Equal("logo", fromResources.mainTexture.name);

			Texture2D loaded = null;
			int calls = 0;
			WWWTextureLoader loader = WWWTextureLoader.Create();
			loader.OnLoad += t => { loaded = t; calls++; };
			loader.LoadTexture(server.url + "pic.png");
			Assert.True(World.StepUntil(() => calls == 1));
			Assert.NotNull(loaded);
			// A missing file still calls OnLoad exactly once, with a null texture, because WWW
			// gives no texture after an error.
			WWWTextureLoader missing = WWWTextureLoader.Create();
			missing.OnLoad += t => { loaded = t; calls++; };
			missing.LoadTexture(server.url + "none.png");
			Assert.True(World.StepUntil(() => calls == 2));
			Assert.Null(loaded);
		}
	}

	[Fact]
	public void PrefabsSpawnByPathAndReplayTheirEffects()
	{
		string dir = World.Fresh();
		Patched(dir, "assets/objects/box.prefab", "box1", "prefab", Box);
		// A Resources prefab loads by its full path and also by its bare name through
		// LoadResource.
		GameObject render = FB2Resources.LoadGameObject("Assets/Resources/DMRender.prefab", null);
		Assert.Equal("DMRender", render.name);
		Assert.NotNull(render.GetComponent<DMRender>());
		Assert.NotNull(FB2Resources.resource.LoadResource<GameObject>("DMRender").GetComponent<DMRender>());

		Transform parent = new GameObject("parent").transform;
		// DMInstantiate places the spawn under the parent, and the GUID of the asset it came from
		// is kept on its DMGameObject.
		GameObject box = FB2Resources.LoadGameObject("Assets/Objects/box.prefab", new DMInstantiate(parent, new Vector3(1, 2, 3), Quaternion.identity));
		Assert.Equal("box", box.name);
		Assert.Same(parent, box.transform.parent);
		Assert.Equal("box1", box.GetComponent<DMGameObject>().guid);

		// ResetPlay returns the longest effect: the tween's 0.5 s delay plus its 2 s duration,
		// 2.5, beats the particles' 1.5 s, and the disabled tween is enabled.
		Assert.Equal(2.5f, FB2Resources.resource.ResetPlay(box, true));
		Assert.True(box.GetComponent<ParticleSystem>().isPlaying);
		Assert.True(box.GetComponent<TweenScale>().enabled);
		// Disabled after 0.5 s: still active at 0.4 s and inactive by 0.6 s, together with its
		// child.
		FB2Resources.resource.Disable(box, 0.5f, true);
		Engine.Run(0.4f);
		Assert.True(box.activeSelf);
		Engine.Run(0.2f);
		Assert.False(box.activeSelf);
		Assert.False(box.transform.GetChild(0).gameObject.activeSelf);
	}

	[Fact]
	public void ASceneIsBuiltFromItsAssetJson()
	{
		string dir = World.Fresh();
		// Stage comes from a Resources prefab by name and Box from the prefab by GUID. Box's child
		// entry with childIndex 0 changes its existing child rather than adding one, and Marker is
		// a new child.
		string scene = "{\"lightMap\":[{\"Far\":\"tex1\"}],\"lightMapMode\":\"Single\",\"ambient\":[0.5,0.25,0.125,1],\"skybox\":\"sky1\",\"childs\":["
			+ "{\"name\":\"Stage\",\"resource\":\"DMRender\",\"position\":[0,1,0],\"rotate\":[0,0,0,1],\"scale\":[1,1,1]},"
			+ "{\"name\":\"Box\",\"guid\":\"box1\",\"position\":[5,0,0],\"rotate\":[0,0,0,1],\"scale\":[2,2,2],\"childs\":["
			+ "{\"childIndex\":0,\"lightmapIndex\":3,\"lightmapTilingOffset\":[1,1,0,0]},{\"name\":\"Marker\",\"position\":[0,0,1],\"rotate\":[0,0,0,1],\"scale\":[1,1,1]}]}]}";
		DMAssetManager assets = Patched(dir,
			"assets/scenes/stage.json", "scene1", "scene", scene,
			"assets/objects/box.prefab", "box1", "prefab", Box,
			"assets/land/lightmap.exr", "tex1", "exr", "{\"type\":\"Texture2D\"}",
			"assets/land/sky.mat", "sky1", "mat", "{\"type\":\"Material\",\"shader\":\"Skybox/6 Sided\"}",
			"assets/scenes/bare.json", "scene2", "scene", "{\"childs\":[{\"name\":\"Bare\"}]}");
		// The scene asset has no path lookup by its GUID.
		Assert.Null(assets.GetAssetPath("scene1"));

		int ends = 0;
		FB2Resources.scene.LoadScene("Assets/Scenes/stage.json", true, () => ends++);
		// Loading runs over frames; after it ends, three more frames pass before the callback is
		// counted once.
		Assert.True(World.StepUntil(() => !FB2Resources.scene.IsLoding));
		Engine.Step(3);
		Assert.Equal(1, ends);
		Assert.Equal(new Vector3(0, 1, 0), GameObject.Find("/Stage").transform.position);
		Transform box = GameObject.Find("/Box").transform;
		Assert.Equal(3, box.GetChild(0).GetComponent<Renderer>().lightmapIndex);
		// Marker's local (0, 0, 1) is scaled by Box's 2 and offset by (5, 0, 0), giving (5, 0, 2).
		Assert.Equal(new Vector3(5, 0, 2), GameObject.Find("/Box/Marker").transform.position);
		Assert.Equal(0.25f, RenderSettings.ambientLight.g);
		Assert.Equal(LightmapsMode.Single, LightmapSettings.lightmapsMode);
		Assert.Equal("Skybox/6 Sided", RenderSettings.skybox.shader.name);

		// A node with only a name, and no ambient.
		FB2Resources.scene.LoadScene("Assets/Scenes/bare.json", true, () => ends++);
		Assert.True(World.StepUntil(() => !FB2Resources.scene.IsLoding));
		Engine.Step(3);
		Assert.Equal(2, ends);
		Assert.NotNull(GameObject.Find("/Bare"));
	}

	[Fact]
	public void AScenesLoadKeepsOnlyWhatSurvivesAndWakesTheWaitScene()
	{
		World.Fresh();
		// The shipped tables are still readable after the folder is refreshed.
		Assert.Contains("translation", FB2Resources.assetMng.LoadAsset<string>("Assets/Common/Tables/etc.json"));
		DMResource resource = FB2Resources.resource;
		DMNative native = FB2Native.native;
		GameObject temp = new GameObject("temp");
		int woken = 0, added = 0;
		WaitScene.awkaeCallback = () => woken++;
		resource.LoadScene("Game");
		// The scene change waits for a frame. After it, plain objects are gone, while the resource
		// and native managers survive.
		Assert.Null(GameObject.Find("/GameScene"));
		Engine.Step();
		Assert.True(temp == null);
		Assert.True(resource != null && native != null);
		Assert.Same(GameScene.instance, GameObject.Find("/GameScene").GetComponent<GameScene>());
		// Loading the scene calls the wait-scene callback once.
		Assert.Equal(1, woken);

		// Adding the scene keeps the current one, so two GameScene objects exist, and the wait
		// scene is not woken again.
		resource.AddScene("Game", () => added++);
		Engine.Step(3);
		Assert.Equal(1, added);
		Assert.Equal(2, GameObject.FindObjectsOfType<GameScene>().Length);
		Assert.Equal(1, woken);
	}

	[Fact]
	public void AGifLoadedTwiceWhileHeldComesBackBothTimes()
	{
		string dir = World.Fresh();
		DMAssetManager assets = Patched(dir, "ui/anim.gif", "gif1", "gif", "GIF89a");
		DMGif first = assets.LoadAssetFromGUID<DMGif>("gif1");
		DMGif second = assets.LoadAssetFromGUID<DMGif>("gif1");
		// The stream holds the six bytes of the content, and the second load shares the first
		// one's object.
		Assert.Equal(6, ((DMGif.DMStream)first.mainObj).stream.Length);
		Assert.Same(first.mainObj, second.mainObj);
	}

	[Fact]
	public void ABatKeepsItsOwnTextureUnderItsKeyMaterial()
	{
		World.Fresh();
		Texture wood = new Texture();
		GameObject bat = new GameObject("bat");
		bat.AddComponent<Renderer>().sharedMaterial = new Material { mainTexture = wood };
		// The key material changes the shader to Toon/Bat but keeps the bat's own texture.
		DMRender.instance.SetKeyMaterial(DMGameObject.CreateGameObject(string.Empty, bat), "bat");
		Assert.Equal("Toon/Bat", bat.GetComponent<Renderer>().sharedMaterial.shader.name);
		Assert.Same(wood, bat.GetComponent<Renderer>().sharedMaterial.mainTexture);
	}
}
