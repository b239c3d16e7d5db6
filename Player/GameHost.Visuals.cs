using UnityEditor.Events;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

// The visual and layout parts of the scenes: the first scene's UI helpers (click sounds, value labels, the gradient
// title, grids, the challenge list, the garage's clipping rect, the object pool, the special offer's widgets), the race
// scene's scenery (scrolling road and ground, fading and flickering lights, wheel, billboard, crowd, rear-view mirror),
// each challenge scene's followers and effects, and the map nodes' bobbing. Their art is blank: a renderer with a blank
// material.
public static partial class GameHost
{
	static partial void AddVisualParts(GameObject ui)
	{
		var gameUI = ui.GetComponentInChildren<GameUI>(true);
		Make("Title", gameUI.LevelLoadingPanels[0].transform).AddComponent<Text>().gameObject.AddComponent<UI_Gradient>();
		GameHost.StartButton.gameObject.AddComponent<OnClickAudioUI>();
		foreach (Button b in gameUI.MapScreenPanel.GetComponentsInChildren<Button>(true))
			b.gameObject.AddComponent<OnClickAudioUI>();

		// The pause menu's volume sliders show their value in percent.
		var pause = ui.GetComponentInChildren<GameUIPausePanel>(true);
		foreach (Slider slider in new[] { pause.VolumeSFXSlider, pause.VolumeMusicSlider })
		{
			var label = Make("Value", slider.transform).AddComponent<DynamicTextUI>();
			label.RoundTheFloat = true;
			label.Multiplier = 100f;
			UnityEventTools.AddPersistentListener(slider.onValueChanged, (UnityAction<float>)label.SetTextFloat);
		}

		// The popup text's shadow copies each text that it is given.
		OurUIText popupText = ui.GetComponentInChildren<OurUIText>(true);
		var shadow = Panel("Shadow", popupText.gameObject);
		shadow.AddComponent<Text>();
		shadow.AddComponent<CopyTextFromOurUIText>().CopyTextFrom = popupText;
		shadow.SetActive(true);

		// The message box grows with its lines.
		var box = Make("MessageBox", ui.GetComponentInChildren<MessageSystem>().transform);
		box.AddComponent<RectTransform>();
		box.AddComponent<VerticalLayoutGroup>();
		Make("Line", box.transform).AddComponent<LayoutElement>().preferredHeight = 60f;
		box.AddComponent<ScaleWithLayoutGroup>();

		// The challenge browser's cards, a column that snaps to a card.
		ScrollRect browserList = ui.GetComponentInChildren<ChallengeBrowser>(true).GetComponentInChildren<ScrollRect>(true);
		browserList.content.gameObject.AddComponent<GridLayoutScaler>().ElementsInARow = 1;
		browserList.gameObject.AddComponent<ScrollSnap>().CenteringCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.3f, 1f));

		// The challenge list (hidden until the list is opened): its grid lays itself out again when its size changes.
		var list = Make("ChallengeList", ui.transform);
		var content = Make("ButtonContent", list.transform);
		var contentRect = content.AddComponent<RectTransform>();
		content.AddComponent<GridLayoutGroup>();
		var grid = content.AddComponent<ScalingGridLayout>();
		grid.ElementsInARow = 1;
		var resized = content.AddComponent<OnRectTransformDimensionsChangedDelegate>();
		resized.OnDimensionsChanged = new UnityEvent();
		UnityEventTools.AddVoidPersistentListener(resized.OnDimensionsChanged, grid.ForceUpdateLayout);
		var challengeList = list.AddComponent<ChallengeListUI>();
		challengeList.ButtonContent = contentRect;
		challengeList.TempChallengeButton = Resources.Load<ChallengeElement>("Challenges/CardChalDunsBurnout");

		// The garage's canvas, whose clipping rect is worked out from its reference resolution.
		var garageCanvas = Panel("GarageCanvas", ui);
		garageCanvas.AddComponent<Canvas>();
		garageCanvas.AddComponent<CanvasScaler>().referenceResolution = new Vector2(1080f, 1920f);
		garageCanvas.AddComponent<GarageClippingRect>().AnchorMax = new Vector2(1f, 1f);
		garageCanvas.SetActive(true);

		// The pool, and a pooled object resting in it that outlives level changes.
		var pool = Add<ObjectPool>(Make("ObjectPool"));
		pool.Pool = Panel("Pool", pool.gameObject).transform;
		Make("Pooled", pool.Pool).AddComponent<ObjectPoolEvents>().PersistThroughScenes = true;

		// A special offer shows a widget for each item, in its grid.
		Resources.Register("Shop/SpecialOfferWidget", () =>
		{
			var w = new GameObject("SpecialOfferWidget").AddComponent<ShopSpecialOfferWidget>();
			w.ItemIcon = Make("ItemIcon", w.transform).AddComponent<Image>();
			w.CountText = Make("CountText", w.transform).AddComponent<Text>();
			return w.gameObject;
		});
		var offerArea = Resources.Load<ShopSpecialOfferDisplay>("Shop/SpecialOfferArea");
		if (offerArea && !offerArea.SpecialOfferwidgetPrefab)
		{
			offerArea.SpecialOfferwidgetPrefab = Resources.Load<ShopSpecialOfferWidget>("Shop/SpecialOfferWidget");
			offerArea.WidgetGrid = Make("WidgetGrid", offerArea.transform).AddComponent<GridLayoutGroup>();
		}
	}

	/// <summary>A blank material, as the scene's art stands in.</summary>
	static Material VisualMaterial(string name)
	{
		return new Material((Shader)null) { name = name };
	}

	/// <summary>An object with a renderer and its blank material.</summary>
	static GameObject VisualObject(string name, Transform parent)
	{
		var go = Make(name, parent);
		go.AddComponent<MeshRenderer>().sharedMaterials = new[] { VisualMaterial(name) };
		return go;
	}

	/// <summary>The race's scenery around its cars, and its cameras' parts.</summary>
	static partial void AddRaceSceneVisuals(RaceScene race)
	{
		Transform visuals = race.CarRaceVisualsObject.transform;
		Camera camera = race.SceneCamera;
		// The camera leaves out the world while a full screen UI covers it.
		camera.gameObject.AddComponent<FullScreenUIStateChanged>().CullLayer = 1;

		// The road scrolls with the race's speed; a device below its shader level gets the fallback material.
		var road = Make("Road", visuals);
		road.SetActive(false);
		road.AddComponent<MeshRenderer>().sharedMaterials = new[] { VisualMaterial("Road") };
		var levels = road.AddComponent<ShaderLevelMaterial>();
		var roadMaterial = new ShaderLevelMaterial.MaterialIndex { Index = 0, DefaultMaterial = road.GetComponent<MeshRenderer>().sharedMaterials[0] };
		roadMaterial.FallBackMaterials.Add(new ShaderLevelMaterial.ShaderTarget { MeshMaterial = VisualMaterial("RoadLow"), ShaderSupport = 20 });
		levels.MaterialArray.Add(roadMaterial);
		road.AddComponent<UV_Scroll>();
		road.AddComponent<DrawMeshNormals>();
		road.SetActive(true);

		var ground = VisualObject("Ground", visuals).AddComponent<UvScrollUnderCamera>();
		ground.CameraToFollow = camera;
		ground.ScrollMaterial = ground.GetComponent<MeshRenderer>().sharedMaterials[0];
		VisualObject("SpeedGlow", visuals).AddComponent<AlphaFader>().MinAlpha = 0.2f;
		VisualObject("StreetLights", visuals).AddComponent<TextureAlphaFlicker>();
		VisualObject("Exhaust", visuals).AddComponent<SpriteSheetAnimator>();
		var wheel = VisualObject("Wheel", visuals);
		wheel.AddComponent<ObjectRotator>().RotateX = 360f;
		wheel.AddComponent<RotationBasedUVScroll>();
		Make("Billboard", visuals).AddComponent<LookAtObject>().ObjectToLook = camera.gameObject;
		Make("Crowd", visuals).AddComponent<Animator>().gameObject.AddComponent<AnimatorDelayedStart>();

		// The rear-view mirror, which draws its frame after it renders.
		var mirror = Make("RearViewMirrorCamera", visuals).AddComponent<Camera>();
		mirror.gameObject.AddComponent<MirrorCamera>();
		var late = mirror.gameObject.AddComponent<LateRenderer>();
		late.TargetObject = VisualObject("MirrorFrame", mirror.transform);
		late.TargetMeshRenderer = late.TargetObject.GetComponent<MeshRenderer>();
		late.TargetMesh = new Mesh();
		late.MyMaterial = late.TargetMeshRenderer.sharedMaterials[0];
		visuals.GetComponent<CarRaceVisuals>().RearViewMirrorCamera = mirror;
	}

	/// <summary>Each challenge scene's followers and effects.</summary>
	static partial void AddChallengeSceneVisuals(SceneBase scene)
	{
		if (scene is DunsfoldScene duns)
		{
			// The chase camera, pulled back as the car accelerates; the car's explosion and a coin waiting to be spawned.
			var chase = Make("ChaseCamera", scene.transform).AddComponent<Camera>().gameObject.AddComponent<BasicFollowCam>();
			chase.PositionTarget = duns.PlayerCar.transform;
			chase.FollowOffset = new Vector3(0f, 3f, -8f);
			var explosion = Panel("CarExplosion", duns.PlayerCar.gameObject);
			explosion.AddComponent<MeshRenderer>().sharedMaterials = new[] { VisualMaterial("Explosion") };
			explosion.AddComponent<CarExplossion>();
			explosion.AddComponent<RigidBodyExplosion>();
			var effect = explosion.AddComponent<ShowEffect>();
			effect.LParticles = explosion.AddComponent<ParticleEmitter>();
			effect.SParticles = Make("Sparks", explosion.transform).AddComponent<ParticleSystem>();
			var coin = Panel("Coin", scene.gameObject);
			Make("Trigger", coin.transform).AddComponent<BoxCollider>().gameObject.AddComponent<DelegateTrigger>();
		}
		else if (scene is BoatScene)
			Make("Wake", scene.transform).AddComponent<SmoothFollow3>().target = scene.GetComponentInChildren<Toybota>().transform;
		else if (scene is RobinScene robin)
		{
			// A rocket level of the campaign starts from its pre-screen (challenges have their own).
			robin.UI_SceneLoadingScreenPanelPrefab = Resources.Load<GameObject>("Race/PreScreenRobin");
			// Clouds above the rocket's cloud height; the tracker follows the rocket's x and marks the record height.
			robin.Rocket.gameObject.AddComponent<ParticleEmitter>();
			robin.Rocket.gameObject.AddComponent<CloudEmitter>();
			var tracker = Make("HeightTracker", scene.transform).AddComponent<X_Tracker>();
			tracker.ObjectToTrack = robin.Rocket;
			tracker.MyRecordObject = Make("Record", tracker.transform).transform;
			tracker.MyText = tracker.MyRecordObject.gameObject.AddComponent<TextMesh>();
		}
		else if (scene is TrackTorScene tracktor)
			tracktor.SceneCamera.gameObject.AddComponent<CameraForcedAspect>();
	}

	/// <summary>Each level node bobs out of phase with the nodes at other heights.</summary>
	static partial void AddMapVisuals(GameObject map)
	{
		foreach (LevelNode node in map.GetComponentsInChildren<LevelNode>(true))
			node.gameObject.AddComponent<AnimationOffsetByYPos>().AnimationToControl = Make("Icon", node.transform).AddComponent<Animation>();
	}
}
