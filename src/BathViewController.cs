/*
 * Runs the visual side of a bath mini-game: it spawns the baby, looks up scene objects, swaps tub,
 * toy and blanket art loaded from streaming assets, and animates tools, water, zoom and the
 * blanket-wrapping steps with DOTween. BathManager.Instance holds the current step and receives
 * callbacks such as CurrentStepDone, ShowDoneBtnArrow and sounds, and many public methods read
 * CurrentStep to choose which tool or particle to use. Init must run first, in its order:
 * CreateBabyById sets m_obj, InitTransRef uses it to find _boy and sets _blanket, and InitPartsDic
 * needs _blanket before any art swap reads _changeParts. Art loads run through the LoadAssets
 * coroutine, which builds a Sprite and passes it to a callback, and replaced sprites and textures
 * are destroyed at once. Blanket wrapping progresses through _packStep across PrePackBaby,
 * PackBaby and BeginPack.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using Bone2D;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using DG.Tweening.Plugins;

/// <summary>
/// 视图控制器
/// </summary>
public class BathViewController : MonoBehaviour {
	/// <summary>
	/// Gravity modifier of the pouring-water particles when the tub is empty. Impound subtracts the
	/// clamped fill progress, so a full tub (progress 1) gives 1.7.
	/// </summary>
	private const float MAX_GRAVITY = 2.7f;

	private Transform _transform;
	private GameObject _gameObject;
	public Transform Character;
	public Transform BG;
	public Transform Tub;
	public Transform Tool;
	public Material BlanketMat;
	private Transform _zoomZone;
	private Transform _zoomInfo;
	private Transform _boy;
	private Transform _boyPos;
	private Transform _boyHairWater;
	private Transform _hands;
	private Transform _handShowPos;
	private Transform _handHidePos;
	private Transform _blanketArrow;
	private Transform _tubAsh;
	private Transform _hotTap;
	private Transform _coldTap;
	private Transform _blanket;
	private Transform _currentBlankt;
	private Transform _restrictLeft;
	private Transform _restrictRight;

	private Vector3 _zoneBedPos1;

	private Vector3 _boyPackPos;

	public Transform parentTrans;
	private GameObject m_obj;

	private Vector3 _dealedPos;
	
	private bool _voPlayed;
	/// <summary>
	/// Maps a step to its tool transform. InitTransRef fills it only for CleanTub, WashBubble,
	/// WashHair and Bath, and ShowTool silently ignores any other step.
	/// </summary>
	private Dictionary<BathManager.BathStep, Transform> _tools = new Dictionary<BathManager.BathStep, Transform>();
	
	/// <summary>
	/// CleanTub and ChangeTub point at the same particle system under bathtub.
	/// </summary>
	private Dictionary<BathManager.BathStep, ParticleSystem> _particles = new Dictionary<BathManager.BathStep, ParticleSystem>();
	
	/// <summary>
	/// Keys are the entries of TUB_PARTS, TOY_PARTS and BLANKET_PARTS, plus a copy of each blanket
	/// key ending in "2" for the second blanket. The same strings also become parts of asset file
	/// names.
	/// </summary>
	private Dictionary<string, Transform> _changeParts = new Dictionary<string, Transform>();

	private PolygonCollider2D m_hairConllider;
	private List<Transform> _boyBodyWater = new List<Transform>();
	
	public readonly static string[] TUB_PARTS = {"_d", "_seat", "_up"};
	public readonly static string[] TOY_PARTS = {"toy"};
	/// <summary>
	/// Order matters. ChangePartsForBlanket treats index 3 ("back") as a SpriteFrame and loads no
	/// "_u_" image for it.
	/// </summary>
	public readonly static string[] BLANKET_PARTS = {"xiapian","zuopian","youpian","back"};
	
	private bool _hasChangedTub;
	private bool _hasChangedToy;
	private bool _hasChangedBlanket;
	private bool _playedWashHair;
	private bool _playedWashBody;

	private Transform _arrow;
	/// <summary>
	/// Holds one hint arrow per target transform. ShowArrowAtSth returns early while an entry
	/// exists, so repeated drags do not stack arrows.
	/// </summary>
	private Dictionary<Transform, Transform> _arrows = new Dictionary<Transform, Transform>();

	/// <summary>
	/// Index of the blanket flap being wrapped: 0 is bottom, 1 is left and 2 is right. It indexes
	/// _packParts and _packArrowInfo, and BeginPack ends the step once it reaches _packParts.Count.
	/// </summary>
	private int _packStep;
	/// <summary>
	/// Filled with six arrow anchors, but PrePackBaby reads it with _packStep, which BeginPack only
	/// advances to values below _packParts.Count (3).
	/// </summary>
	private List<Transform> _packArrowInfo = new List<Transform>();
	private List<Vector3> _packedPos = new List<Vector3>();
	private List<Transform> _packParts = new List<Transform>();
	private PolygonCollider2D m_bodyConllider;

	/// <summary>
	/// baby性别，true表示是男孩
	/// </summary>
	private bool _isBoy = true;
	/// <summary>
	/// Current facing of the sprinkler. DragSprinklerCheck flips it as the drag crosses the
	/// Restrict x position.
	/// </summary>
	private bool _facingLeft = true;

	/// <summary>
	/// Zoom-zone position read by MoveBG when the scene slides over to the packing area.
	/// </summary>
	private Vector3 _packPos
	{
		get { return _boyPackPos; }
	}

	private string _babyPrefix
	{
		get
		{
			return "boy";
		}
	}

	/// <summary>
	/// Stores the sprite last applied to each blanket transform so ReplaceBlanket can destroy that
	/// sprite and its texture before applying the next one.
	/// </summary>
	private Dictionary<Transform, Sprite> _blanketSprite = new Dictionary<Transform, Sprite>();

	/// <summary>
	/// Caches transform and gameObject. Clearing _voPlayed lets the first towel drag play its voice
	/// line once.
	/// </summary>
	void Awake()
	{
		_transform = transform;
		_gameObject = gameObject;
		_voPlayed = false;
	}
	
	/// <summary>
	/// The calls must stay in this order. tex becomes the source texture of the tub dirt painter,
	/// and 8 and 1 are the default tub and blanket art indexes. The two drag handlers start
	/// checking for baby placement and sprinkler facing.
	/// </summary>
	public void Init(Texture tex)
	{
		CreateBabyById();
		InitTransRef();
		InitPartsDic();
		InitTubAsh(tex);
		ChangeTub(8);
		ChangeBlanket(1);
		InitBlanket();
		_hands.GetComponent<SpriteDrag>().OnDragAction += DragHandsCheck;
		_tools[BathManager.BathStep.WashBubble].GetComponent<SpriteDrag>().OnDragAction += DragSprinklerCheck;
	}

	private void InitTransRef()
	{
		// Tub and Blanket both sit under _zoomZone, so moving or scaling it pans and zooms that
		// whole area together.
		_zoomZone = Tub.parent;
		_zoomInfo = _transform.FindChild("ZoomInfo");
		_tubAsh = Tub.FindChild("bathtub/bathtub_dirty");
		_toolShowPos = Tool.parent.FindChild("ShowPos");
		_toolHidePos = Tool.parent.FindChild("HidePos");
		_arrow = _zoomZone.FindChild("Arrow");
		_pouringWater = Tub.FindChild("PouringWater").GetComponent<ParticleSystem>();
		_water = Tub.FindChild("water");
		_waterPos = Tub.FindChild("waterPos");
		_hotWater1 = _water.FindChild("water_d/HotWater").GetComponent<ParticleSystem>();
		_hotWater2 = _water.FindChild("water_up/HotWater").GetComponent<ParticleSystem>();
		
		_tools.Add(BathManager.BathStep.CleanTub, Tool.FindChild("towel"));
		_tools.Add(BathManager.BathStep.WashBubble, Tool.FindChild("sprinkler"));
		_tools.Add(BathManager.BathStep.WashHair, Tool.FindChild("shampoo"));
		_tools.Add(BathManager.BathStep.Bath, Tool.FindChild("bathfoam"));
		
		_hotTap = Tub.FindChild("hot_halter");
		_coldTap = Tub.FindChild("cold_halter");
		_hands = _transform.FindChild("Hand/Hands");
		_handShowPos = _hands.parent.FindChild("ShowPos");
		_handHidePos = _hands.parent.FindChild("HidePos");
		// Relies on m_obj from CreateBabyById, so Init needs curBabyId to be 1–4. Otherwise m_obj
		// is null and reading its name throws.
		_boy = Character.FindChild("Boy/"+m_obj.name);
		m_hairConllider = _boy.FindChild("root/hip/body/face/hairCollider").GetComponent<PolygonCollider2D>();
		// Sets the hair collider as the first collider of the shampoo's bubble tool, so shampoo
		// bubbles land on the hair. The next lines do the same for bathfoam with the body
		// collider.
		Tool.FindChild("shampoo").GetComponent<SpriteAddBubbleTool>().cols[0] = m_hairConllider;
		m_bodyConllider = _boy.FindChild("root/hip/body/face/bodyCollider").GetComponent<PolygonCollider2D>();
		Tool.FindChild("bathfoam").GetComponent<SpriteAddBubbleTool>().cols[0] = m_bodyConllider;//绑定collider
		_boyPos = Character.FindChild("BoyPos");
		_boyHairWater = _boy.FindChild("root/hip/body/face/water_hair");
		_boyBodyWater.Add(_boy.FindChild("root/hip/body/face/water_face"));

		_blanket = _zoomZone.FindChild("Blanket");
		_currentBlankt = _blanket.FindChild("1/blanket");
		_dealedPos = _blanket.FindChild("dealedPos").localPosition;
		_blanketArrow = _blanket.FindChild("Arrow");
		// The three flaps in wrapping order (bottom, left, right), matching the "down", "left" and
		// "right" animator states that BeginPack plays.
		_packParts.Add(_blanket.FindChild("1/blanket/root/xiapian_d/xiapian_d"));
		_packParts.Add(_blanket.FindChild("1/blanket/root/zuopian_d_1/zuopian_d_1"));
		_packParts.Add(_blanket.FindChild("1/blanket/root/youpian_d_1/youpian_d_1"));
		var arrowLoc= _blanket.FindChild("ArrowPos");
		_packArrowInfo.Add(arrowLoc.FindChild("bottom"));
		_packArrowInfo.Add(arrowLoc.FindChild("left"));
		_packArrowInfo.Add(arrowLoc.FindChild("right"));
		_packArrowInfo.Add(arrowLoc.FindChild("2ndbottom"));
		_packArrowInfo.Add(arrowLoc.FindChild("2ndleft"));
		_packArrowInfo.Add(arrowLoc.FindChild("2ndright"));
		arrowLoc = _blanket.FindChild("PackedPos");
		_packedPos.Add(arrowLoc.FindChild("bottom").localPosition);
		_packedPos.Add(arrowLoc.FindChild("left").localPosition);
		_packedPos.Add(arrowLoc.FindChild("right").localPosition);
		_zoneBedPos1 = _transform.FindChild("ZoneBedPos1").localPosition;
		_boyPackPos = _transform.FindChild("PackPos/boy").localPosition;
		_restrictLeft = _transform.FindChild("Restrict/left");
		_restrictRight = _transform.FindChild("Restrict/right");

		_particles.Add(BathManager.BathStep.CleanTub, Tub.FindChild("bathtub/Particle").GetComponent<ParticleSystem>());
		_particles.Add(BathManager.BathStep.ChangeTub, Tub.FindChild("bathtub/Particle").GetComponent<ParticleSystem>());
		_particles.Add(BathManager.BathStep.ChangeToy, Tub.FindChild("bathtub/bathtub_toy").GetComponentInChildren<ParticleSystem>());
		_particles.Add(BathManager.BathStep.ChangeBlanket, _blanket.FindChild("Particle").GetComponentInChildren<ParticleSystem>());
		
		// LockDurk is shown while the "DurkContent" unlock status is false.
		BathManager.Instance.UIController.LockDurk.SetActive(!UnlockManager.instance.GetFoodContentUnlockStatus("DurkContent"));
    }
	private void CreateBabyById()
	{
		// Ids 1–4 choose which prefab is loaded from Resources. Any other id leaves m_obj null and
		// skips the parenting below.
		switch(GameManager.Instance.curBabyId)
		{
			case 1:
			{
				//black
				m_obj = Instantiate(Resources.Load<GameObject>("blackboy")) as GameObject;
				break;
			}
			case 2:
			{
				//black
				m_obj = Instantiate(Resources.Load<GameObject>("blackgirl")) as GameObject;
				break;
			}
			case 3:
			{
				m_obj = Instantiate(Resources.Load<GameObject>("bcg002_whiteboy")) as GameObject;
				break;
			}
			case 4:
			{
				m_obj = Instantiate(Resources.Load<GameObject>("bcg002_whitegirl")) as GameObject;
				break;
			}
			default:
			{
				break;
			}
		}

		if(null != m_obj)
		{
			// Places the spawned baby at its parent's origin with unit scale.
			m_obj.transform.parent = parentTrans.transform;
			m_obj.transform.localScale = Vector3.one;
			m_obj.transform.localPosition = Vector3.zero;
		}
    }
	private void InitTubAsh(Texture tex)
	{
		_tubAsh.GetComponent<RenderTexturePainter>().sourceTexture = tex;
		_tubAsh.GetComponent<RenderTexturePainter>().Init();
	}

	private void InitBlanket()
	{
		// For each of the eight blanket keys, this activates the "_d" part, initializes its
		// SpriteMesh if it has one, and hides sibling 1 plus sibling 2 if present. Sibling 1 is
		// the layer that ChangePartsForBlanket fills with the "_u_" image, so upper layers start
		// hidden. Blanket "2" is then hidden as a whole.
		Action<string> initBlanket = part =>
		{
			_changeParts[part].gameObject.SetActive(true);
			if(_changeParts[part].GetComponent<SpriteMesh>() != null)
			{
				_changeParts[part].GetComponent<SpriteMesh>().Init();
			}
			_changeParts[part].parent.GetChild(1).gameObject.SetActive(false);
			if(_changeParts[part].parent.childCount > 2)
			{
				_changeParts[part].parent.GetChild(2).gameObject.SetActive(false);
			}
		};
		initBlanket("back");
		initBlanket("xiapian");
		initBlanket("zuopian");
		initBlanket("youpian");
		initBlanket("back2");
		initBlanket("xiapian2");
		initBlanket("zuopian2");
		initBlanket("youpian2");
		_blanket.FindChild("2").gameObject.SetActive(false);
	}
	
	/// <summary>
	/// 根据条件禁用冷热水龙头
	/// </summary>
	/// <param name="state"></param>
	public void DisableTap(BathManager.TapState state)
	{
		// Only the tap named by state keeps its collider. Hot disables the cold tap, and every
		// other state disables the hot tap. EnableTap turns both back on.
		if(state == BathManager.TapState.Hot)
		{
			_coldTap.GetComponent<BoxCollider2D>().enabled = false;
		}
		else
		{
			_hotTap.GetComponent<BoxCollider2D>().enabled = false;
		}
	}
	/// <summary>
	/// 洗澡间换图，传入id的方法(一次性初始化)
	/// </summary>
	/// <param name="index">图片id</param>
	public void ChangeTub(int index)
	{
		ChangeParts(index, "Bath/bathtub/bathtub", TUB_PARTS);
	}

	/// <summary>
	/// 洗澡间换图
	/// </summary>
	/// <param name="go">用来装替换部件的对象</param>
	public void ChangeTub(GameObject go)
	{
		// Only the first change shows the done-button arrow. Later changes just swap art.
		if(!_hasChangedTub)
		{
			_hasChangedTub = true;
			BathManager.Instance.ShowDoneBtnArrow(true);
		}
		BathManager.Instance.PlayRandomSoundEffect();
		// The icon flies to the tub's world position. Its number, parsed from go's name, selects
		// the art, and then the current step's particle plays.
		FlyIcon(go, Tub.position, (index) =>
		{
			ChangeParts(index, "Bath/bathtub/bathtub", TUB_PARTS);
			ShowParticle();
		});
	}

	public void ClickToy(Transform trans)
	{
		// Squash-and-stretch bounce that lasts 0.2 + 0.2 + 0.15 = 0.55 seconds and ends at unit
		// scale.
		var seq = DOTween.Sequence();
		seq.Append(trans.DOScale(new Vector3(1.07f, 0.93f, 1f), 0.2f));
		seq.Append(trans.DOScale(new Vector3(0.93f, 1.07f, 1f), 0.2f));
		seq.Append(trans.DOScale(new Vector3(1f, 1f, 1f), 0.15f));
		seq.Play();
	}

	/// <summary>
	/// 玩具动画
	/// </summary>
	/// <param name="go"></param>
	public void ChangeToy(GameObject go)
	{
		if (!_hasChangedToy)
		{
			_hasChangedToy = true;
			BathManager.Instance.ShowDoneBtnArrow(true);
		}
		BathManager.Instance.PlayRandomSoundEffect();
		// FlyIcon tweens world position, so this target is the world point (1.8, -0.2, 0).
		FlyIcon(go, new Vector3(1.8f, 0, 0) - Vector3.up * .2f, (index) =>
		{
			ChangeParts(index, "Bath/toy/toy", TOY_PARTS);
			ShowParticle();
		});
	}
	
	/// <summary>
	/// 铺毯子(一次性初始化)
	/// </summary>
	/// <param name="index"></param>
	public void ChangeBlanket(int index)
	{
		ChangePartsForBlanket(index, "Bath/blanket/", BLANKET_PARTS);
	}

	/// <summary>
	/// 铺毯子
	/// </summary>
	/// <param name="go"></param>
	public void ChangeBlanket(GameObject go)
	{
		if(!_hasChangedBlanket)
		{
			_hasChangedBlanket = true;
			BathManager.Instance.ShowDoneBtnArrow(true);
		}
		BathManager.Instance.PlayRandomSoundEffect();
		FlyIcon(go, new Vector3(0, 1, 0), (index) =>
		{
			ChangePartsForBlanket(index, "Bath/blanket/", BLANKET_PARTS);
			ShowParticle();
		});
	}

	/// <summary>
	/// index is the text after the first "_" in go's name, for example "Item_3" gives "3" and then
	/// the number 3. A name with no "_" yields the whole name, and non-numeric text makes int.Parse
	/// throw inside the completion callback. A copy of go's "Icon" child flies for 0.6 s, runs
	/// call, then is destroyed, and particle plays if one was given.
	/// </summary>
	private void FlyIcon(GameObject go, Vector3 target, Action<int> call = null, ParticleSystem particle = null)
	{
		var index = go.name.Substring(go.name.IndexOf("_")+1);
		var icon = Instantiate(go.transform.FindChild("Icon"));
		icon.SetParent(BathManager.Instance.UIController.transform);
		icon.localScale = Vector3.one;
		icon.position = go.transform.position;
		// As the first sibling under the UI root it is drawn before, and so behind, the other UI
		// children.
		icon.SetAsFirstSibling();
		// Named "Icon" so ResetToy can find and kill an icon that is still flying.
		icon.name = "Icon";
		icon.transform.DOMove(target, .6f).OnComplete(() =>
		{
			if(call != null)call(int.Parse(index));
			Destroy(icon.gameObject);
			if(particle) particle.Play();
		});
	}

	/// <summary>
	/// 为了替换blanket的Texture,因为Texture有可能是SpriteFrame和SpriteMesh两种
	/// </summary>
	/// <param name="index"></param>
	/// <param name="path"></param>
	/// <param name="parts"></param>
	public void ChangePartsForBlanket(int index, string path, string[] parts)
	{
		// For each part at index 1, e.g. "xiapian", this loads "Bath/blanket/xiapian_d_1.png" into
		// both the part and its "xiapian2" copy. Except for position 3, it then loads
		// "xiapian_u_1.png" into sibling 1 of each copy. sbp builds the asset path and sbc builds
		// the key of the second-blanket copy.
		var sbp = new StringBuilder();
		var sbc = new StringBuilder();
		for (int i = 0; i < parts.Length; i++)
		{
			sbp.Length = 0;
			sbp.Append(path);
			sbp.Append(parts[i]);
			sbp.Append("_d_");
			sbp.Append(index);
			sbp.Append(".png");
			sbc.Length = 0;
			sbc.Append(parts[i]);
			sbc.Append("2");
			LoadBlanket(sbp.ToString(), _changeParts[parts[i]], _changeParts[sbc.ToString()], i == 3);
			// The check is by position. With BLANKET_PARTS, position 3 is "back", which has only a
			// "_d_" image and uses SpriteFrame.
			if (i == 3) continue;

			sbp.Length = 0;
			sbp.Append(path);
			sbp.Append(parts[i]);
			sbp.Append("_u_");
			sbp.Append(index);
			sbp.Append(".png");
			sbc.Length = 0;
			sbc.Append(parts[i]);
			sbc.Append("2");
			LoadBlanket(sbp.ToString(), _changeParts[parts[i]].parent.GetChild(1), _changeParts[sbc.ToString()].parent.GetChild(1), false);
		}
	}

	/// <summary>
	/// 中间换图动画的方法
	/// </summary>
	/// <param name="index"></param>
	/// <param name="path"></param>
	/// <param name="parts"></param>
	public void ChangeParts(int index, string path, string[] parts)
	{
		// Builds path + part + "_" + index + ".png", e.g. "Bath/bathtub/bathtub_d_8.png". In
		// ChangeToy the part is left out, so ("Bath/toy/toy", index 2) loads "Bath/toy/toy_2.png",
		// while "toy" is still used as the _changeParts key.
		var sb = new StringBuilder();
		for (int i = 0; i < parts.Length; i++)
		{
			sb.Length = 0;
			sb.Append(path);
			if (BathManager.Instance.CurrentStep != BathManager.BathStep.ChangeToy)
			{
				sb.Append(parts[i]);
			}
			sb.Append("_");
			sb.Append(index);
			sb.Append(".png");
			ChangeSprite(sb.ToString(), _changeParts[parts[i]]);
		}
	}

	public void InitPartsDic()
	{
		// Clearing first lets the method run again without Add throwing on duplicate keys. It
		// needs _blanket, which InitTransRef sets.
		_changeParts.Clear();
		_changeParts.Add("_d", Tub.FindChild("bathtub/bathtub_d"));
		_changeParts.Add("_seat", Tub.FindChild("bathtub/bathtub_seat"));
		_changeParts.Add("_up", Tub.FindChild("bathtub/bathtub_up"));
		_changeParts.Add("toy", Tub.FindChild("bathtub/bathtub_toy"));
		_changeParts.Add("back", _blanket.FindChild("1/blanket/root/back_d_1/back_d_1"));
		_changeParts.Add("xiapian", _blanket.FindChild("1/blanket/root/xiapian_d/xiapian_d"));
		_changeParts.Add("zuopian", _blanket.FindChild("1/blanket/root/zuopian_d_1/zuopian_d_1"));
		_changeParts.Add("youpian", _blanket.FindChild("1/blanket/root/youpian_d_1/youpian_d_1"));
		_changeParts.Add("back2", _blanket.FindChild("2/blanket/root/back_d_1/back_d_1"));
		_changeParts.Add("xiapian2", _blanket.FindChild("2/blanket/root/xiapian_d/xiapian_d"));
		_changeParts.Add("zuopian2", _blanket.FindChild("2/blanket/root/zuopian_d_1/zuopian_d_1"));
		_changeParts.Add("youpian2", _blanket.FindChild("2/blanket/root/youpian_d_1/youpian_d_1"));
	}

	/// <summary>
	/// 接口
	/// </summary>
	public void ChangeSprite(string path, Transform trans)
	{
		ChangeSprite(path, trans.GetComponent<SpriteRenderer>());
	}

	/// <summary>
	/// 接口
	/// </summary>
	public void ChangeSprite(string path, SpriteRenderer sr)
	{
		// The load is asynchronous. If it fails (obj is null), the renderer keeps its sprite. On
		// success, the sprite and texture the renderer currently holds are destroyed immediately
		// before the new sprite is assigned.
		StartCoroutine(LoadAssets(path, obj =>
		{
			if (obj != null)
			{
				if (sr != null && sr.sprite != null && sr.sprite.texture != null)
				{
					DestroyImmediate(sr.sprite.texture, false);
					DestroyImmediate(sr.sprite, false);
				}
				sr.sprite = obj as Sprite;
			}
		}));
	}

	/// <summary>
	/// 接口，进行特殊动画的播放
	/// </summary>
	public void ShowParticle()
	{
		ShowParticle(BathManager.Instance.CurrentStep);
	}

	/// <summary>
	/// 调用相应步骤需要显示的粒子动画
	/// </summary>
	/// <param name="step"></param>
	public void ShowParticle(BathManager.BathStep step)
	{
		// Steps with no entry do nothing. ChangeToy also plays the shake sound.
		if(!_particles.ContainsKey(step)) return;
		if(step == BathManager.BathStep.ChangeToy)
		{
			AudioManager.Instance.PlaySoundEffect("Tools/shake");
		}
		_particles[step].Play();
	}
	
	/// <summary>
	/// 接口，洗澡间内的工具是否显示的语音是在之前准备好的，在div退出之后，播放对应的语音
	/// </summary>
	public void PreShowTowel()
	{
		var tool = _tools[BathManager.BathStep.CleanTub];
		// Play1stVO runs on each begin-drag but checks _voPlayed, so the voice line plays only
		// once.
		tool.GetComponent<SpriteDrag>().OnBeginDragAction += Play1stVO;
	}

	/// <summary>
	/// 接口
	/// </summary>
	/// <param name="isShow"></param>
	public void ShowTool(bool isShow)
	{
		ShowTool(isShow, BathManager.Instance.CurrentStep);
	}

	/// <summary>
	/// Adds the hint-arrow handler for WashHair or Bath. DoneShowBathTool removes the same handler,
	/// so the two calls must happen within the same step.
	/// </summary>
	public void AfterShowBathTool()
	{
		if(BathManager.Instance.CurrentStep == BathManager.BathStep.WashHair)
		{
			_tools[BathManager.Instance.CurrentStep].GetComponent<SpriteDrag>().OnBeginDragAction += ShowArrowAtBabyHead;
		}
		else if(BathManager.Instance.CurrentStep == BathManager.BathStep.Bath)
		{
			_tools[BathManager.Instance.CurrentStep].GetComponent<SpriteDrag>().OnBeginDragAction += ShowArrowAtBabyBody;
		}
	}

	public void DoneShowBathTool()
	{
		if (BathManager.Instance.CurrentStep == BathManager.BathStep.WashHair)
		{
			_tools[BathManager.Instance.CurrentStep].GetComponent<SpriteDrag>().OnBeginDragAction -= ShowArrowAtBabyHead;
			// The wash-hair animation and its random sound happen once per controller. The Bath
			// branch relies on ShowWashBodyAnim's own flag.
			if(!_playedWashHair)
			{
				PlayBothBabyAnim("wash_hair");
				BathManager.Instance.PlayRandomSound();
				_playedWashHair = true;
			}
		}
		else if (BathManager.Instance.CurrentStep == BathManager.BathStep.Bath)
		{
			_tools[BathManager.Instance.CurrentStep].GetComponent<SpriteDrag>().OnBeginDragAction -= ShowArrowAtBabyBody;
			ShowWashBodyAnim();
		}
		HideAllArrow();
	}

	private void ShowArrowAtBabyHead(SpriteDrag drag)
	{
		// Uses the default direction, which puts the arrow 5.3 units above the baby.
		ShowArrowAtSth(_boy, 5.3f);
	}
	
	private void ShowArrowAtBabyBody(SpriteDrag drag)
	{
		// Direction 4 subtracts dis from y. With dis -1 the arrow sits 1 unit above the baby,
		// rotated 180°.
		ShowArrowAtSth(_boy, -1, 4);
	}

	/// <summary>
	/// Clones the template arrow under its own parent. Direction 1 places it dis to the left (90°),
	/// 2 to the right (-90°), 4 below (180°), and any other value above, unrotated. It then bobs
	/// 0.1 units along that axis every 0.5 s, looping until DOKill.
	/// </summary>
	private void ShowArrowAtSth(Transform trans, float dis = 1, int direction = 3)
	{
		if(_arrows.ContainsKey(trans))
		{
			return;
		}
		var pos = trans.position;
		var tmp = Instantiate(_arrow);
		tmp.SetParent(_arrow.parent);
		tmp.localScale = Vector3.one;
		_arrows.Add(trans, tmp);
		switch(direction)
		{
			case 1:
				pos.x -= dis;
				tmp.localEulerAngles = new Vector3(0, 0, 90);
				tmp.position = pos;
				tmp.gameObject.SetActive(true);
				tmp.DOMoveX(pos.x + 0.1f, 0.5f).SetLoops(-1, LoopType.Yoyo);
				break;
			case 2:
				pos.x += dis;
				tmp.localEulerAngles = new Vector3(0, 0, -90);
				tmp.position = pos;
				tmp.gameObject.SetActive(true);
				tmp.DOMoveX(pos.x + 0.1f, 0.5f).SetLoops(-1, LoopType.Yoyo);
				break;
			case 4:
				pos.y -= dis;
				tmp.localEulerAngles = new Vector3(0, 0, 180);
				tmp.position = pos;
				tmp.gameObject.SetActive(true);
				tmp.DOMoveY(pos.y + 0.1f, 0.5f).SetLoops(-1, LoopType.Yoyo);
				break;
			default:
				pos.y += dis;
				tmp.position = pos;
				tmp.gameObject.SetActive(true);
				tmp.DOMoveY(pos.y + 0.1f, 0.5f).SetLoops(-1, LoopType.Yoyo);
				break;
		}
	}

	private void HideArrow(Transform trans)
	{
		if(!_arrows.ContainsKey(trans))
		{
			return;
		}
		// Tweens are killed before the object is destroyed so the infinite bob loop stops touching
		// it.
		_arrows[trans].DOKill();
		_arrows[trans].gameObject.SetActive(false);
		Destroy(_arrows[trans].gameObject);
		_arrows.Remove(trans);
	}

	public void HideAllArrow()
	{
		foreach(var p in _arrows)
		{
			p.Value.DOKill();
			Destroy(p.Value.gameObject);
		}
		// Cleared after the loop, because removing entries during the foreach would throw.
		_arrows.Clear();
	}
	
	/// <summary>
	/// 泡泡到达指定完成度时，不再检测是否选中工具，用来解决bug，泡泡完全没有了之后还可以拖动操作，且没有bug移除
	/// </summary>
	/// <param name="tool"></param>
	public void OnBubbleComplete(SpriteAddBubbleTool tool)
	{
		// Turning off SpriteDrag stops the tool from being picked up again once its bubble tool
		// reports completion.
		tool.GetComponent<SpriteDrag>().enabled = false;
	}

	/// <summary>
	/// 接口
	/// </summary>
	/// <param name="isShow"></param>
	/// <param name="step"></param>
	public void ShowTool(bool isShow, BathManager.BathStep step)
	{
		if(!_tools.ContainsKey(step))
		{
			return;
		}
		var trans = _tools[step];
		// Resetting scale first means a pulse stopped partway does not leave the tool enlarged.
		trans.localScale = Vector3.one;
		if (isShow) 
		{
			trans.localPosition = _toolHidePos.localPosition;
			trans.gameObject.SetActive(true);
		}
		AudioManager.Instance.PlaySoundEffect("Tools/fly");
		// Moves the tool to the show or hide position over 1 s with an overshoot ease. A shown
		// tool then pulses between 1 and 1.3 scale forever. A hidden tool has its tweens killed,
		// which also stops the pulse, and is deactivated.
		trans.DOLocalMove(isShow ? _toolShowPos.localPosition : _toolHidePos.localPosition, 1).SetEase(Ease.OutBack).OnComplete(() =>
		{
			if(isShow)
			{
				trans.DOScale(new Vector3(1.3f, 1.3f, 1.3f), 1).SetLoops(-1, LoopType.Yoyo);
			}
			else
			{
				trans.DOKill();
				trans.gameObject.SetActive(false);
			}
		});
	}

	public void PlayBothBabyAnim(string anim)
	{
		// Only _boy is animated.
		PlayBabyAnim(_boy, "boy", anim);
	}
	
	/// <summary>
	/// 接口,播放特效相关动画时间
	/// </summary>
	/// <param name="tran"></param>
	/// <param name="prefix"></param>
	/// <param name="anim"></param>
	public void PlayBabyAnim(Transform tran, string prefix, string anim)
	{
		var sb = new StringBuilder();
		sb.Append(anim);
		// "diapers_stink" lowers the baby's emotion value and "diapers_happyclean" switches it to
		// happy. Both happen before the state check, so they run even when the animation is
		// already playing.
		if(sb.ToString().Equals("diapers_stink"))
		{
			BathManager.Instance.UIController.emotionbyBaby.SubValue();
		}
		if(sb.ToString().Equals("diapers_happyclean"))
		{
			BathManager.Instance.UIController.emotionbyBaby.GoToHappy();
		}
		Debug.LogError(sb.ToString());
		// If layer 0 is already in the requested state, Play is skipped so the clip does not
		// restart. The prefix argument is not used.
		if(tran.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName(sb.ToString()))
		{
			return;
		}
		tran.GetComponent<Animator>().Play(sb.ToString());
	}

	/// <summary>
	/// 接口，添加头发上面的泡泡
	/// </summary>
	public void ShowHairWater()
	{
		_boyHairWater.gameObject.SetActive(true);
	}

	/// <summary>
	/// 接口，添加身体上的泡泡
	/// </summary>
	public void ShowBodyWater()
	{
		for (int i = 0; i < _boyBodyWater.Count; i++)
		{
			_boyBodyWater[i].gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// 设置冒热气显隐
	/// </summary>
	/// <param name="isShow"></param>
	public void ShowSteam(bool isShow)
	{
		if(isShow)
		{
			_hotWater1.Play();
			_hotWater2.Play();
		}
		else
		{
			_hotWater1.Stop();
			_hotWater2.Stop();
		}
	}

	/// <summary>
	/// 内部方法
	/// </summary>
	private void WaterDry()
	{
		// Each call lowers the alpha of the hair water and each body water by 0.02, clamps it at
		// 0, and deactivates a renderer once it reaches 0. From full alpha this takes 50 calls.
		Action<Transform, List<Transform>> waterDry = (hair, body) =>
		{
			var sr_hair = hair.GetComponent<SpriteRenderer>();
			var color = sr_hair.color;
			color.a -= 0.02f;
			color.a = color.a < 0 ? 0f : color.a;
			sr_hair.color = color;
			if(color.a == 0)
			{
				sr_hair.gameObject.SetActive(false);
			}
			for(int i = 0; i < body.Count; i++)
			{
				sr_hair = body[i].GetComponent<SpriteRenderer>();
				color = sr_hair.color;
				color.a -= 0.02f;
				color.a = color.a < 0 ? 0f : color.a;
				sr_hair.color = color;
				if(color.a == 0)
				{
					sr_hair.gameObject.SetActive(false);
				}
			}
		};

		waterDry(_boyHairWater, _boyBodyWater);
	}

	public void InitRemoveBubbleTool()
	{
		// Links the sprinkler's bubble-removal tool to the shampoo's or the bathfoam's bubble
		// tool, so rinsing clears the bubbles the current wash step added.
		if(BathManager.Instance.IsWashHair)
		{
			_tools[BathManager.BathStep.WashBubble].GetComponent<SpriteRemoveBubbleTool>().bubbleTool = _tools[BathManager.BathStep.WashHair].GetComponent<SpriteAddBubbleTool>();
		}
		else
		{
			_tools[BathManager.BathStep.WashBubble].GetComponent<SpriteRemoveBubbleTool>().bubbleTool = _tools[BathManager.BathStep.Bath].GetComponent<SpriteAddBubbleTool>();
		}
	}

	/// <summary>
	/// 接口
	/// </summary>
	/// <param name="onProgress"></param>
	public void InitRemoveBubbleProgress(Action<float> onProgress)
	{
		// Assigning replaces any earlier callback rather than adding to it.
		_tools[BathManager.BathStep.WashBubble].GetComponent<SpriteRemoveBubbleTool>().onProgress = onProgress;
	}

	/// <summary>
	/// 接口
	/// </summary>
	/// <param name="onComplete"></param>
	public void InitRemoveBubbleComplete(Action onComplete)
	{
		_tools[BathManager.BathStep.WashBubble].GetComponent<SpriteRemoveBubbleTool>().onComplete = onComplete;
	}

	/// <summary>
	/// 换美术布局，将局部移动放大变成换个房间的效果（ShowBedRoom）
	/// </summary>
	/// <param name="isShow"></param>
	public void ShowBedRoom(bool isShow, Action action)
	{
		// Pans the zoom zone to the bed position or back to the origin over 1 s without changing
		// scale, then runs action.
		if(isShow)
		{
			_zoomZone.DOLocalMove(_zoneBedPos1, 1).OnComplete(() =>
			{
				if(action != null) action();
			});
		}
		else
		{
			_zoomZone.DOLocalMove(Vector3.zero, 1).OnComplete(() =>
			{
				if(action != null) action();
			});
		}
	}

	/// <summary>
	/// 放水的粒子动效
	/// </summary>
	private ParticleSystem _pouringWater;
	public void ShowPouringWater(bool isShow)
	{
		if(isShow)
		{
			_pouringWater.Play();
		}
		else
		{
			_pouringWater.Stop();
		}
	}
	
	/// <summary>
	/// 冷热水龙头旋转
	/// </summary>
	/// <param name="trans"></param>
	public void RotateSwitch(Transform trans, Action cb)
	{
		// Objects whose name lacks "halter" are ignored. The child spins a full 360° in 1 s.
		// FastBeyond360 makes it turn all the way round instead of taking the zero-length shortest
		// path.
		if(!trans.name.Contains("halter")) return;
		trans = trans.GetChild(0);
		trans.DOLocalRotate(new Vector3(0, 0, 360), 1, RotateMode.FastBeyond360).OnComplete(() =>
		{
			if(cb != null) cb();
		});
	}

	/// <summary>
	/// 接口
	/// </summary>
	/// <param name="isEnable"></param>
	public void EnableTap(bool isEnable)
	{
		Tub.FindChild("hot_halter").GetComponent<BoxCollider2D>().enabled = isEnable;
		Tub.FindChild("cold_halter").GetComponent<BoxCollider2D>().enabled = isEnable;
	}

	private ParticleSystem _hotWater1;
	private ParticleSystem _hotWater2;
	private Transform _water;
	private Transform _waterPos;
	private Transform _toolShowPos;
	private Transform _toolHidePos;
	public void ResetWater()
	{
		// Empties the tub: the water is hidden at zero scale at its start position, gravity goes
		// back to the maximum, and the water sound fades out over 0.5 s.
		_water.localScale = Vector3.zero;
		_water.localPosition = _waterPos.localPosition;
		_water.gameObject.SetActive(false);
		_pouringWater.gravityModifier = MAX_GRAVITY;
		AudioManager.Instance.StopMusicByPath("Tools/water", 0.5f);
		ShowPouringWater(false);
	}

	/// <summary>
	/// Fill progress drives the water. Up to 0.1 the water grows in scale (0.05 gives 0.5). Above
	/// that, progress is clamped to 1 and the water rises to y = progress − 1 while gravity drops.
	/// At 0.5 the water is at -0.5 and gravity is 2.2, and at 1 they are 0 and 1.7. Progress of 0
	/// leaves the water hidden.
	/// </summary>
	public void Impound(float progress)
	{
		if(!_water.gameObject.activeSelf && progress > 0)
		{
			_water.gameObject.SetActive(true);
		}
		if(progress <= 0.1f)
		{
			_water.localScale = Vector3.one * progress * 10;
		}
		else
		{
			progress = progress > 1f ? 1f : progress;
			_pouringWater.gravityModifier = MAX_GRAVITY - progress;
			_water.localPosition = new Vector3(0, progress-1, 0);
		}
	}

	public void PrePlaceBaby()
	{
		// After the zoom-in, the hands carry the baby in.
		Zoom(true, () =>
		{
			ShowBabyWithHandsMoveInAnim(true);
		});
	}

	public void AfterPlaceBaby()
	{
		// Scales back out but leaves the zoom zone where it is.
		ZoomWithoutMovePos(false);
	}

	public void PreTakeBaby(Action action)
	{
		Zoom(true, () =>
		{
			if(action != null) action();
			// The baby's collider is enabled only after the zoom finishes, so it cannot be grabbed
			// mid-zoom.
			_boy.parent.GetComponent<BoxCollider2D>().enabled = true;
		});
	}

	public void AfterTakebaby()
	{
		Zoom(false, () =>
		{
			_boy.parent.GetComponent<BoxCollider2D>().enabled = false;
		});
	}

	public void AllDone()
	{
		// Zooms out toward the bed position rather than the origin, then plays the end reaction.
		Zoom(false, () =>
		{
			ShowBabyReact();
			_boy.parent.GetComponent<BoxCollider2D>().enabled = false;
		}, _zoneBedPos1);
	}

	public void PreDragBaby(bool isBoy)
	{
		_isBoy = isBoy;
		// The hands collider goes off, hand sprites move to order 20 and the baby armature to 21,
		// so the baby draws above the hands while dragged. Reparenting keeps world position.
		_hands.GetComponent<BoxCollider2D>().enabled = false;
		//change sortingOrder
		var num = _hands.childCount;
		for(int i=0; i<num; i++) {
			var sr = _hands.GetChild(i).GetComponent<SpriteRenderer>();
			if(null != sr) {
				sr.sortingOrder = 20;
			}
		}
		if(BathManager.Instance.CurrentStep == BathManager.BathStep.TakeBady)
		{
			_hands.transform.localPosition = new Vector3(0, -2f, 0);
		}
		ShowBabyWithHands(true);
		_boy.parent.SetParent(_hands, true);
		_boy.GetComponent<Armature>().sortingOrder = 21;
	}

	/// <summary>
	/// The first step moves the baby under the bottom flap's parent so the flaps wrap around it.
	/// The arrow is placed at the current flap's anchor, the flap gets a BoxCollider2D once, and
	/// the arrow bobs 0.2 units along x if it has any z rotation and along y otherwise.
	/// </summary>
	public void PrePackBaby(bool isFirstStep)
	{
		//把baby放到要添加手的底毯下
		if (isFirstStep)
		{
			_boy.parent.SetParent(_packParts[_packStep].parent, true);
		}
		//添加拖动提示
		_blanketArrow.DOKill();
		var index = _packStep;
		_blanketArrow.localPosition = _packArrowInfo[index].localPosition;
		_blanketArrow.localEulerAngles = _packArrowInfo[index].localEulerAngles;
		if(_packParts[_packStep].GetComponent<BoxCollider2D>() == null)
		{
			_packParts[_packStep].gameObject.AddComponent<BoxCollider2D>();
		}
		_blanketArrow.gameObject.SetActive(true);
		Vector3 tar = _packArrowInfo[index].localPosition;
		if (_blanketArrow.localEulerAngles.z > 1e-06f ||  _blanketArrow.localEulerAngles.z < -1e-06f)
		{
			tar.x += 0.2f;
		}
		else
		{
			tar.y += 0.2f;
		}
		_blanketArrow.DOLocalMove(tar, 1).SetLoops(-1, LoopType.Yoyo);
	}


	public void AfterPackBaby()
	{
		_blanketArrow.DOKill();
		_blanketArrow.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// 当前的手（被子底部）完成拖动后，调用这个接口
	/// </summary>
	public void PackBaby()
	{
		StartCoroutine(BeginPack());
	}

	/// <summary>
	/// Disables the flap's collider so it cannot be dragged twice, then plays the flap's animator
	/// state and sound. Steps 1 and 2 fade the shadow to 0.5 and then to 1.
	/// </summary>
	private IEnumerator BeginPack()
	{
		_packParts[_packStep].GetComponent<BoxCollider2D>().enabled = false;

		Animator animator = null;
		switch (_packStep)
		{
			case 0:
				animator = _currentBlankt.GetComponent<Animator>();
				animator.enabled = true;
				animator.Play("down");
				AudioManager.Instance.PlaySoundEffect("Tools/Blanket1");
				break;
			case 1:
				animator = _currentBlankt.GetComponent<Animator>();
				animator.enabled = true;
				animator.Play("left");
				AudioManager.Instance.PlaySoundEffect("Tools/Blanket2");
				_currentBlankt.FindChild("root/shadow").GetComponent<SpriteRenderer>().DOFade(.5f, 0.667f);
				break;
			case 2:
				animator = _currentBlankt.GetComponent<Animator>();
				animator.enabled = true;
				animator.Play("right");
				AudioManager.Instance.PlaySoundEffect("Tools/Blanket3");
				_currentBlankt.FindChild("root/shadow").GetComponent<SpriteRenderer>().DOFade(1, 0.667f);
				break;
		}

		yield return new WaitForSeconds(0.333f);
		// After 0.333 s the flap and its upper layer move above the earlier flaps: 13 + step + 1
		// gives 14, 15 and 16. SpriteFrame is used if present, otherwise SpriteMesh.
		int baseOrder = 13;
		if(_packParts[_packStep].GetComponent<SpriteFrame>() == null)
		{
			_packParts[_packStep].GetComponent<SpriteMesh>().sortingOrder = baseOrder + _packStep + 1;
			_packParts[_packStep].parent.GetChild(1).GetComponent<SpriteMesh>().sortingOrder = baseOrder + _packStep + 1;
		}
		else
		{
			_packParts[_packStep].GetComponent<SpriteFrame>().sortingOrder = baseOrder + _packStep + 1;
			_packParts[_packStep].parent.GetChild(1).GetComponent<SpriteFrame>().sortingOrder = baseOrder + _packStep + 1;

		}
		yield return new WaitForSeconds(0.333f);
		_packStep++;
		// After the third flap the step finishes. Otherwise the arrow moves on to the next flap.
		if (_packStep >= _packParts.Count)
		{
			BathManager.Instance.CurrentStepDone();
		}
		else
		{
			PrePackBaby(false);
		}
	}
	
	/// <summary>
	/// BG挪动
	/// </summary>
	public void AfterDragBaby()
	{
		PlaceBabyOnBed(_boy);
	}

	public void MoveBG()
	{
		// Slides the scene to the packing position over 1 s and then completes the step.
		_zoomZone.DOLocalMove(_packPos, 1).OnComplete(() =>
		{
			BathManager.Instance.CurrentStepDone();
		});
	}

	/// <summary>
	/// 最后一个步骤完成动作
	/// </summary>
	public void ShowBabyReact()
	{
		var sb = new StringBuilder();
		sb.Append("Voices/Baby angry ");
		// Integer Random.Range excludes its maximum, so this picks clip 1, 2 or 3, e.g.
		// "Voices/Baby angry 2".
		sb.Append(UnityEngine.Random.Range(1, 4));
		BathManager.Instance.PlayAudio(sb.ToString(), true);
		BathManager.Instance.PlayRandomSound();
		BathManager.Instance.ShowDoneBtnArrow(true);
	}

	private void ShowWashBodyAnim()
	{
		//洗脸和洗body
		if(_playedWashBody)
		{
			return;
		}
		
		_playedWashBody = true;
		// Random.Range(1, 3) returns 1 or 2, so body and face are each picked half the time.
		var str_body = UnityEngine.Random.Range(1, 3) == 1 ? "wash_body" : "wash_face";
		PlayBabyAnim(_boy, "boy", str_body);
		str_body = UnityEngine.Random.Range(1, 3) == 1 ? "wash_body" : "wash_face";
	}
	
	private void Play1stVO(SpriteDrag drag)
	{
		if(_voPlayed)return;
		_voPlayed = true;
		AudioManager.Instance.PlaySoundEffect("VO/bath/clean");
	}

	private void LoadBlanket(string path, Transform trans1, Transform trans2, bool isSpriteFrame)
	{
		// One load feeds both copies of a blanket part with the same Sprite.
		StartCoroutine(LoadAssets(path, obj =>
		{
			if (obj != null)
			{
				ReplaceBlanket(obj as Sprite, trans1, isSpriteFrame);
				ReplaceBlanket(obj as Sprite, trans2, isSpriteFrame);
			}
		}));
	}

	private void ReplaceBlanket(Sprite sprite, Transform trans, bool isSpriteFrame)
	{
		// Destroys the sprite and texture last stored for this transform before storing the new
		// one.
		if(_blanketSprite.ContainsKey(trans) && _blanketSprite[trans] != null)
		{
			DestroyImmediate(_blanketSprite[trans].texture, false);
			DestroyImmediate(_blanketSprite[trans], false);
		}
		_blanketSprite[trans] = sprite;
		if(isSpriteFrame)
		{
			// The armature of blanket "1/blanket" performs the swap for either copy. Each call
			// gets its own instance of BlanketMat.
			_blanket.FindChild("1/blanket").GetComponent<Armature>().ChangeSpriteFrame(trans.GetComponent<SpriteFrame>(),
				_blanketSprite[trans].texture, Instantiate(BlanketMat));
		}
		else
		{
			_blanket.FindChild("1/blanket").GetComponent<Armature>().ChangeSpriteMesh(trans.GetComponent<SpriteMesh>(), 
				_blanketSprite[trans].texture, Instantiate(BlanketMat));
		}
		
	}

	private void PlaceBabyOnBed(Transform baby)
	{
		// Hides the baby's collider and shows "babysh". The pan target is the bed position scaled
		// by the zoom's x scale, so at scale 1.5 it becomes 1.5 × _zoneBedPos1. The baby drops to
		// order 12 and returns under Character, keeping world position.
		baby.parent.GetComponent<BoxCollider2D>().enabled = false;
		baby.parent.FindChild("babysh").gameObject.SetActive(true);
		_zoomZone.DOLocalMove(_zoneBedPos1 * _zoomInfo.localScale.x, 0.5f);
		baby.GetComponent<Armature>().sortingOrder = 12;
		baby.parent.SetParent(Character, true);
		_hands.DOLocalMove(_handHidePos.localPosition, 1).OnComplete(() =>
		{
		});
	}
	
	private void ShowBabyWithHandsMoveInAnim(bool isBoy)
	{
		_isBoy = isBoy;
		// The hands start at the hidden position and slide to the shown position.
		ShowHandsWithBaby(_boy, _handHidePos.localPosition, _handShowPos.localPosition);
	}

	private void ShowBabyWithHands(bool isBoy)
	{
		_isBoy = isBoy;
		if(!_hands.gameObject.activeSelf) {
			_hands.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Hides the gesture and lowers the baby onto _boyPos, then completes the current step.
	/// </summary>
	private void PlaceBaby(bool isBoy)
	{
		BathManager.Instance.HideGesture();
		PlaceOneBaby(_boy, _boyPos.localPosition, () =>
		{
			BathManager.Instance.CurrentStepDone();
		});
	}

	/// <summary>
	/// Zooming in targets _zoomInfo's local position and scale, and zooming out targets the origin
	/// at unit scale. Both tweens last 1 s, and cb runs when the scale tween completes.
	/// </summary>
	private void Zoom(bool isZoomIn, Action cb)
	{
		if(isZoomIn)
		{
			Zoom(isZoomIn, cb, _zoomInfo.localPosition);
		}
		else
		{
			Zoom(isZoomIn, cb, Vector3.zero);
		}
	}

	private void Zoom(bool isZoomIn, Action cb, Vector3 pos)
	{
		if(isZoomIn)
		{
			_zoomZone.DOLocalMove(pos, 1);
			_zoomZone.DOScale(_zoomInfo.localScale, 1).OnComplete(() =>
			{
				if(cb != null) cb();
			});
		}
		else
		{
			_zoomZone.DOLocalMove(pos, 1);
			_zoomZone.DOScale(Vector3.one, 1).OnComplete(() =>
			{
				if(cb != null) cb();
			});
		}
	}

	private void ZoomWithoutMovePos(bool isZoomIn)
	{
		if(isZoomIn)
		{
			_zoomZone.DOScale(_zoomInfo.localScale, 1);
		}
		else
		{
			_zoomZone.DOScale(Vector3.one, 1);
		}
	}

	/// <summary>
	/// The baby's parent is attached at the hands' origin with order 9. After the 2 s move a sound
	/// and the gesture play, the hands collider turns on, and the baby plays "standby".
	/// </summary>
	private void ShowHandsWithBaby(Transform baby, Vector3 beginPos, Vector3 endPos)
	{
		ShowHands(true);
		_hands.localPosition = beginPos;
		baby.parent.SetParent(_hands);
		baby.parent.localPosition = Vector3.zero;
		baby.GetComponent<Armature>().sortingOrder = 9;
		_hands.DOLocalMove(endPos, 2).OnComplete(() =>
				{
					BathManager.Instance.PlayRandomSoundImmediately();
					BathManager.Instance.ShowGesture(_isBoy);
					_hands.GetComponent<BoxCollider2D>().enabled = true;
					PlayBabyAnim(baby, _babyPrefix, "standby");
				});
	}

	/// <summary>
	/// Keeps world position while moving the baby back under Character. The hands slide away while
	/// the baby moves to pos over 1 s. The hands' drag, which DragHandsCheck turned off, is then
	/// re-enabled, and the baby drops to order 6.
	/// </summary>
	private void PlaceOneBaby(Transform baby, Vector3 pos, Action cb = null)
	{
		baby.parent.SetParent(Character, true);
		_hands.DOLocalMove(_handHidePos.localPosition, 1);
		baby.parent.DOLocalMove(pos, 1).OnComplete(() =>
		{
			AudioManager.Instance.PlaySoundEffect("Tools/water_splash", 1f, 0f);
			_hands.GetComponent<SpriteDrag>().enabled = true;
			baby.GetComponent<Armature>().sortingOrder = 6;
			if (cb != null) cb();
		});
	}


	private void ShowHands(bool isShow)
	{
		_hands.gameObject.SetActive(isShow);
	}
	
	public void ResetToy()
	{
		// Kills and removes an icon that is still flying, then destroys the toy's current sprite
		// and texture.
		var icon = BathManager.Instance.UIController.transform.FindChild("Icon");
		if(icon != null) {
			icon.DOKill();
			Destroy(icon.gameObject);
		}
		var sr = _changeParts["toy"].GetComponent<SpriteRenderer>();
		if (sr != null && sr.sprite != null && sr.sprite.texture != null)
		{
			DestroyImmediate(sr.sprite.texture, false);
			DestroyImmediate(sr.sprite, false);
		}
	}
	
	/// <summary>
	/// Runs during the hands' drag. The baby is placed once it is within √0.2 ≈ 0.45 units of
	/// _boyPos and above it. For example, 0.3 units straight above gives 0.09 &lt; 0.2, so it is
	/// placed. Drag is then turned off so this fires once.
	/// </summary>
	private void DragHandsCheck(SpriteDrag drag)
	{
		Transform baby = _boy;
		var babyPos = _boyPos;
		if ((baby.position - babyPos.position).sqrMagnitude < 0.2f && baby.position.y > babyPos.position.y)
		{
			drag.enabled = false;
			PlaceBaby(_isBoy);
		}
	}
	
	/// <summary>
	/// Both restrict transforms sit under the same Restrict parent, so the sprinkler mirrors around
	/// its y axis whenever the drag crosses that parent's x, in either direction.
	/// </summary>
	private void DragSprinklerCheck(SpriteDrag drag)
	{
		var sprinkler = _tools[BathManager.BathStep.WashBubble];
		if (_facingLeft)
		{
			if (drag.transform.position.x < _restrictRight.parent.position.x)
			{
				sprinkler.localEulerAngles = new Vector3(0, 180, 0);
				_facingLeft = false;
			}
		}
		else
		{
			if (drag.transform.position.x > _restrictLeft.parent.position.x)
			{
				sprinkler.localEulerAngles = Vector3.zero;
				_facingLeft = true;
			}
		}
	}

	/// <summary>
	/// The URL is FileUtil.streamingAssetPath plus the relative path. On success the texture is
	/// clamped and filtered bilinearly. A sprite is made at 100 pixels per unit, so 200×300 pixels
	/// become 2×3 units. On error the callback receives null. The WWW is disposed either way.
	/// </summary>
	private IEnumerator LoadAssets(string resFullName, Action<UnityEngine.Object> callBack)
	{
		var sb = new StringBuilder();
		sb.Append(FileUtil.streamingAssetPath);
		sb.Append(resFullName);
		WWW www = new WWW(sb.ToString());
		yield return www;
		if (string.IsNullOrEmpty(www.error))
		{
			Texture2D texture = www.textureNonReadable;
			texture.wrapMode = TextureWrapMode.Clamp;
			// 双线过滤（中等）
			texture.filterMode = FilterMode.Bilinear;
			Vector2 pivot;
			// Pivots depend on the file name. The "_d" image of the bottom flap pivots near its
			// top and the "_u" image near its bottom. The left and right "_u" images pivot near
			// their left and right edges. All other images are centred.
			if (resFullName.Contains("xiapian_d"))
			{
				pivot = new Vector2(0.5f, 0.9f);
			}
			else if (resFullName.Contains("xiapian_u"))
			{
				pivot = new Vector2(0.5f, 0.1f);
			}
			else if (resFullName.Contains("zuopian_d"))
			{
				pivot = new Vector2(0.5f, 0.5f);
			}
			else if (resFullName.Contains("zuopian_u"))
			{
				pivot = new Vector2(0.1f, 0.5f);
			}
			else if (resFullName.Contains("youpian_d"))
			{
				pivot = new Vector2(0.5f, 0.5f);
			}
			else if (resFullName.Contains("youpian_u"))
			{
				pivot = new Vector2(0.9f, 0.5f);
			}
			else
			{
				pivot = Vector2.one * 0.5f;
			}
			Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), pivot, 100);
			if (callBack != null)
			{
				callBack(sprite);
			}
		}
		else
		{
			if (callBack != null)
			{
				callBack(null);
			}
		}
		www.Dispose();
	}

	private void OnEnable()
	{
         // Paired with the removal in OnDisable, so a disabled controller gets no "CAMERA_ABOUT"
         // messages.
         Messenger.AddListener("CAMERA_ABOUT", CameraAboutKaKa);
	}

	private void OnDisable()
	{
         Messenger.RemoveListener("CAMERA_ABOUT", CameraAboutKaKa);
	}

	//待机时随机播放一个动作
	public void CameraAboutKaKa()
	{
		string[] wakeytList = new string[5] {"home_surprise", "home_play", "select_unhappy", "select_happy", "sr_play"};        
		int index = UnityEngine.Random.Range(0, wakeytList.Length);
		Animator ators = m_obj.GetComponentInChildren<Animator>();
		if(null == ators)
		{
			return;
		}
		int iStateOne = Animator.StringToHash("bath_breath");    //洗澡待机
		int iStateTwo = Animator.StringToHash("eat_breath");       //吃饭待机
		int iStateThed = Animator.StringToHash("dress_breath");    //穿衣待机
		int iStateFor = Animator.StringToHash("diapers_breath"); //换防布待机
		int iStateFiv = Animator.StringToHash("toy_breath"); //玩耍待机
	    int iStateCur = ators.GetCurrentAnimatorStateInfo(0).shortNameHash;
	     if(iStateCur == iStateOne || iStateCur == iStateTwo || iStateCur == iStateThed || iStateCur == iStateFor|| iStateCur == iStateFiv)
	     {
	             ators.Play(wakeytList[index]);
	     }
	}
}
