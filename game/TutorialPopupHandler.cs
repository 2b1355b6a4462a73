/*
 * Runs scripted tutorials over the play board. CheckTutorial decides once per level key whether a
 * tutorial applies and records its name. OnEnterPopup then calls the matching builder by name
 * through SendMessage, which fills the step list, and starts a coroutine that shows the steps in
 * turn. A step ends through OnClickOK for button steps or through OnActionCheck when the player
 * swipes its word. IsInputTutorial and LockInput tell other code when board input is allowed.
 * curStep and isTutorial are static and shared with those callers, and OnLeavePopup clears them
 * and returns pooled lines and raised words.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PriveLio;
using PriveLio.Store;
using Holoville.HOTween;
using TMPro;
using UnityEngine;

public class TutorialPopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd
{
    /// <summary>
    /// Describes one tutorial screen: flags that choose what MakeUI builds, what finishes the step
    /// (a button press or swiping word), and which board words and letter plates to use. By default
    /// the button says OK, the root is at y 0.8, there is a 1 s pause after the step and the font
    /// size is 4.5.
    /// </summary>
    class TutorialStep
    {
        public bool isDone;
        public bool isRectMask;
        public bool isCircleMask;
        public bool isButton;
        public bool isAction;
        public bool isHandAnimation;
        public bool canInput;

        /// <summary>
        /// boardIndexs index into answerList to pick the words raised above the curtain.
        /// spellingOrder indexes into letterList to give the finger's path.
        /// </summary>
        public int[] boardIndexs;
        public int[] spellingOrder;

        public string desc;
        public string buttonText = "OK";
		public string word;
		public List<AnswerWord> answerList;
		public List<LetterPlate> letterList;

		public Vector3 rootPosition = new Vector3 (0, 0.8f, -5);
        public float delay = 1;
        public float fontSize = 4.5f;

        ~TutorialStep()
        {
            boardIndexs = null;
            spellingOrder = null;
            answerList = null;
            letterList = null;
        }
    }

    [SerializeField]
    private Camera cam = null;
    [SerializeField]
    private GameObject curtain;
    [SerializeField]
    private TextMeshPro desc;
    [SerializeField]
    private TextMeshPro buttonText;
    [SerializeField]
    private Transform root;
    [SerializeField]
    private tk2dUIMask rectMask;
    [SerializeField]
    private GameObject circleMask;
    [SerializeField]
    private GameObject btnOk;
    [SerializeField]
    private Transform finger;
    [SerializeField]
    private Camera playCam;
    [SerializeField]
    private GameObject background;
    [SerializeField]
    private Transform lineParent;
	[SerializeField]
	private tk2dSprite btnOKBg;

    private Data.Level curLevel;

    private List<TutorialStep> tutorialStep = new List<TutorialStep>();
    private List<GameObject> lineList = new List<GameObject>();
	private List<AnswerWord> moveWordList = new List<AnswerWord>();

    private static bool isTutorial = false;
	private static string tutorialName = string.Empty;
	/// <summary>
	/// Maps a "pack/level" key, or the "cookijar" key passed directly, to the builder method
	/// SendMessage calls. For example, pack 2 level 0 gives "2/0", which maps to Tutorial_3.
	/// </summary>
	private static Dictionary<string, string> tutorialDic = new Dictionary<string, string> () {
		{"0/0" , "Tutorial_1"} ,
		{"cookijar" , "Tutorial_2"} ,
		{"2/0" , "Tutorial_3"} ,
		{"3/0" , "Tutorial_4"} ,
	};

	/// <summary>
	/// This is static so OnActionCheck and IsInputTutorial can read it without an instance. It is
	/// null outside a running tutorial. OnActionCheck needs it to be non-null, and so does
	/// IsInputTutorial once isTutorial is true.
	/// </summary>
	private static TutorialStep curStep = null;

    public static bool IsTutorial
    {
        get { return isTutorial; }
    }

	public static string TutorialName
	{
		get { return tutorialName; }
	}

    /// <summary>
    /// Set to true while a step is being built and after it finishes. It is false only while a step
    /// waits for the player.
    /// </summary>
    public static bool LockInput { get; private set; }

    public void DoDataExchange()
    {
    }

    public void OnEnterPopup (object param)
	{
        var datas = param as object[];
        // datas[0] is either a Data.Level or, failing that, a string key such as "cookijar".
        // datas[1] and datas[2] carry the board's answer words and letter plates.
        curLevel = datas[0] as Data.Level;

        isTutorial = true;

        if (curLevel != null)
        {
            string levelKey = string.Format("{0}/{1}", curLevel.packIndex, curLevel.levelIndex);
            var list = new object[]
            {
                datas[1] as List<AnswerWord>,
                datas[2] as List<LetterPlate>,
            };
            // SendMessage runs the builder at once on this object, so the step list is filled
            // before the coroutine starts. A key that is not in tutorialDic throws
            // KeyNotFoundException.
            SendMessage(tutorialDic[levelKey], list);
            StartCoroutine(CoProcessTutorial());
        }
        else
        {
            var key = datas[0] as string;
            if (!string.IsNullOrEmpty(key))
            {
                var list = new object[]
                {
                    datas[1] as List<AnswerWord>,
                    datas[2] as List<LetterPlate>,
                };
                SendMessage(tutorialDic[key], list);
                StartCoroutine(CoProcessTutorial());
            }
        }
	}

    public void OnLeavePopup ()
	{
		curStep = null;
		tutorialStep.Clear ();

		// The finger sequence is identified by the finger's instance ID, the same ID MakeUI uses
		// when it creates the sequence.
		var tweenID = string.Format("{0}finger", finger.GetInstanceID()); 
		HOTween.Kill (tweenID);

        isTutorial = false;

        for (int i = 0; i < lineList.Count; i++)
        {
            BMPool.Abandon(lineList[i]);
        }
        lineList.Clear();

        for(int i=0;i<moveWordList.Count;i++)
		{
			// Words raised for a rect mask are lowered back to z -1.
			moveWordList [i].SetPositionZ (-1f);
        }
        moveWordList.Clear();
	}

    public static void CheckTutorial(Data.Level level)
    {
        var levelKey = string.Format("{0}/{1}", level.packIndex, level.levelIndex);

		// A tutorial runs only the first time its level key is seen. The key itself is stored in
		// PlayerPrefs as the seen marker, so "0/0" triggers Tutorial_1 once and not again while
		// that key is stored.
		isTutorial = tutorialDic.ContainsKey (levelKey );

        if (isTutorial == true)
        {
            if (PlayerPrefs.HasKey(levelKey))
            {
                isTutorial = false;
            }
            else
            {
                PlayerPrefs.SetInt(levelKey, 1);
            }
        }

        if (isTutorial == true)
		{
			// When no tutorial applies, tutorialName keeps its earlier value.
			tutorialName = tutorialDic [levelKey];
		}

    }

	public static bool OnActionCheck(string word)
	{
		// The input is upper-cased, so "who" matches "WHO". Once a step is done, later calls keep
		// returning true for it.
		if (curStep.isAction == true && curStep.word.Equals (word.ToUpper ())) {
			curStep.isDone = true;
		}
		return curStep.isDone;
	}

	public static bool IsInputTutorial()
	{
		// Outside a tutorial, input is always allowed. Inside one, it follows the current step's
		// canInput.
		if (isTutorial == false) {
			return true;
		}
		
		return curStep.canInput;
	}

    void OnClickOK()
    {
        // Taps are ignored on non-button steps, so a required swipe can't be skipped.
        if (curStep.isButton)
        {
            BMSoundHelper.Play ("btn_click");
            curStep.isDone = true;
        }
    }

    IEnumerator CoProcessTutorial()
    {
        // For each step: build the UI, unlock input and check isDone every 0.1 s. When the step is
        // done, relock input, stop the finger, finish the button fade, return the lines, hide the
        // text box, clear the background and wait the step's delay. After the last step the popup
        // closes itself.
        LockInput = true;

		for (int i = 0; i < tutorialStep.Count ; i++) {
			curStep = tutorialStep [i];

            MakeUI(curStep);

            LockInput = false;
            while (curStep.isDone == false)
            {
                yield return new WaitForSeconds(0.1f);
            }
            LockInput = true;

            var tweenID = string.Format("{0}finger", finger.GetInstanceID()); 
            HOTween.Kill(tweenID);
            finger.gameObject.SetActive (false);

            // Jumps any unfinished button fade to its end state before the next step builds its
            // own.
            HOTween.Complete("tutorialbutton");

            for (int j = 0; j < lineList.Count; j++)
            {
                BMPool.Abandon(lineList[j]);
            }
            lineList.Clear();


            root.gameObject.SetActive (false);
            background.FadeOut(0f, false);

			yield return new WaitForSeconds (curStep.delay);
		}

        LockInput = false;
        Scene.ClosePopup("TutorialPopup");
    }

    private void MakeUI(TutorialStep step)
	{
		// Words raised by the previous step are lowered before this step raises its own.
		for(int i=0;i<moveWordList.Count;i++)
		{
			moveWordList [i].SetPositionZ (-1f);
		}

		moveWordList.Clear ();

		desc.text = step.desc;
		desc.fontSize = step.fontSize;
		desc.ForceMeshUpdate ();
		btnOk.SetActive (step.isButton);

		// The button and its text start fully transparent and fade in later.
		Color32 col = Color.white;
		col.a = 0;

		btnOKBg.color = col;
		buttonText.color = col;

		rectMask.gameObject.SetActive (false);
		circleMask.SetActive (step.isCircleMask);

		root.gameObject.SetActive (true);
		// The root starts at x -12 and slides over 0.7 s to the step's rootPosition. Any earlier
		// slide is completed first, so two tweens never drive the same transform.
		root.localPosition = new Vector3(-12 , step.rootPosition.y , step.rootPosition.z);

        for (int i = 0; i < lineList.Count; i++)
        {
            BMPool.Abandon(lineList[i]);
        }
        lineList.Clear();

		HOTween.Complete ("tutorialroot");
		HOTween.To(root, 0.7f, new TweenParms()
			.Prop("localPosition", step.rootPosition)
			.Id("tutorialroot")
		);

		HOTween.Complete ("tutorialbutton");
		if (step.isButton == true) {
			// The button fade waits 0.7 s, the length of the root slide, so it starts once the
			// text box has arrived.
			HOTween.To(btnOKBg, 0.7f, new TweenParms()
				.Prop("color", Color.white)
				.Delay(0.7f)
				.Id("tutorialbutton")
			);

			HOTween.To(buttonText, 0.7f, new TweenParms()
				.Prop("color", Color.white)
				.Delay(0.7f)
				.Id("tutorialbutton")
			);

		}

        background.FadeIn(0.7f, 0.7f);

		if (step.isRectMask == true) {
			var bound = new Bounds ();

			for (int i = 0; i < step.boardIndexs.Length; i++) {

				// Tutorial_1 raises its words to z -15; the other tutorials raise theirs to z -30.
				if (tutorialName.Equals ("Tutorial_1") == true) {
					step.answerList [step.boardIndexs [i]].SetPositionZ (-15f);
				}
				else {
					step.answerList [step.boardIndexs [i]].SetPositionZ (-30f);
				}

				moveWordList.Add (step.answerList [step.boardIndexs [i]]);
			}

			bound.Expand(new Vector3(0.1f , 0.1f , 0.1f));

			rectMask.transform.localPosition = new Vector3 (bound.center.x , bound.center.y , rectMask.transform.localPosition.z);
			rectMask.size = new Vector2 (bound.size.x, bound.size.y);
			rectMask.Build ();
		}

		if (step.isHandAnimation == true && step.spellingOrder != null) {
			finger.gameObject.SetActive (true);

			var tweenID = string.Format("{0}finger", finger.GetInstanceID()); 
			HOTween.Kill(tweenID);

			// The sequence loops without end (-1) and carries the finger ID, so the Kill calls can
			// stop it.
			Sequence resultSequence = new Sequence(new SequenceParms().Id(tweenID).Loops(-1));
			TweenParms hoTweenParms = null;

			for (int i = 0; i < step.spellingOrder.Length; i++) {
				// Letter plates are drawn by playCam. Their positions go through screen space into
				// this popup camera's world space, so the finger sits over them at a fixed z of
				// -30.
				var screenPos = playCam.WorldToScreenPoint (step.letterList [step.spellingOrder [i] ].transform.position);
				screenPos = cam.ScreenToWorldPoint (screenPos);

				var tmp = new Vector3 (screenPos.x , screenPos.y , -30);

				if(i == 0)
				{
					finger.position = tmp;
				}

				hoTweenParms = new TweenParms().Prop("position", tmp);
				// Each hop takes 1 s. With spellingOrder {0,1,2} there are three hops, and the
				// first lands where the finger already stands before the loop restarts.
				resultSequence.Append(HOTween.To(finger, 1f, hoTweenParms));
			}

			resultSequence.Play();

            GameObject line = null;
            // Each pair of neighbouring letters gets one line, so three letters give two lines.
            // Each line is placed at the first letter of its pair and rotated toward the second,
            // with y offset by lineParent's local y because lines are its children.
            for (int i = 0; i < step.spellingOrder.Length - 1; i++)
            {
                var screenPos1 = playCam.WorldToScreenPoint(step.letterList[step.spellingOrder[i]].transform.position);
                screenPos1 = cam.ScreenToWorldPoint(screenPos1);
                var screenPos2 = playCam.WorldToScreenPoint(step.letterList[step.spellingOrder[i + 1]].transform.position);
                screenPos2 = cam.ScreenToWorldPoint(screenPos2);

                Vector3 tmp1 = new Vector3(screenPos1.x, screenPos1.y - lineParent.localPosition.y, -5);
                Vector3 tmp2 = new Vector3(screenPos2.x, screenPos2.y - lineParent.localPosition.y, -5);

                line = BMPool.GetItem("TutorialLine", lineParent);
                if (line != null)
                {
                    line.transform.localPosition = tmp1;
                    line.transform.localEulerAngles = new Vector3(0, 0, GetAngle(tmp2, tmp1));
                    line.transform.localScale = Vector3.one;

                    // The second line of Tutorial_4 is drawn at 0.7 of its height.
                    if (tutorialName.Equals("Tutorial_4") == true && i == 1)
                    {
                        line.transform.localScale = new Vector3(1, 0.7f, 1);
                    }

                    lineList.Add(line);
                }
			}

			// With a banner shown, the lines and finger are scaled by the share of half the screen
			// height left beside the banner, times 1.1181103, capped at 1. For example, half
			// height 10 and banner 1 give 0.9 × 1.118 ≈ 1.006, which is capped at 1. A banner of 2
			// gives 0.8 × 1.118 ≈ 0.894.
			if (UncleBill.IsRich == false) {
				var bannerHeightPixel = AdManagerV3.GetBannerHeightInPixel ();
				var bannerHeight = BMTool.ConvertPixelToWorldLength (cam, bannerHeightPixel);

				var tk2dCam = cam.GetComponent<tk2dCamera> ();

				// Screen extents come from the inherited camera config when one is set.
				if (tk2dCam.InheritConfig != null) {
					tk2dCam = tk2dCam.InheritConfig;
				}

				var screenSize = tk2dCam.ScreenExtents;
				var offsetH = screenSize.height * 0.5f;
				var redH = offsetH - bannerHeight;
				var scale = redH / offsetH;

                scale *= 1.1181103f;
                scale = scale > 1 ? 1 : scale;

				lineParent.localScale = Vector3.one * scale;
				finger.localScale = Vector3.one * scale;
			} else {
				lineParent.localScale = Vector3.one;
				finger.localScale = Vector3.one;
			}

		} else {
			finger.gameObject.SetActive (false);
		}

		buttonText.text = step.buttonText;
		buttonText.ForceMeshUpdate ();
	}

	/// <summary>
	/// Angle of p2 − p1 measured from +y toward +x, then negated. For example, p2 one unit right of
	/// p1 gives Atan2(1, 0) = 90°, so the result is -90.
	/// </summary>
	float GetAngle(Vector3 p1 , Vector3 p2)
	{
		float nx = p2.x - p1.x;
		float ny = p2.y - p1.y;
		
		// radian : nx/ny
		float rad = Mathf.Atan2(nx, ny);
		// degree : radian * 180 / PI
		float degree = rad * 180 / Mathf.PI;
		
		return -degree;
	}

    /// <summary>
    /// Starts as a zero-size box at the object's position and grows to enclose each child renderer,
    /// skipping objects that have a ParticleSystem.
    /// </summary>
    Bounds GetRenderBound(GameObject go)
    {
        Bounds bound = new Bounds(go.transform.position, Vector3.zero);
        foreach (Renderer renderer in go.GetComponentsInChildren<Renderer>())
        {
            if (renderer.gameObject.GetComponent<ParticleSystem>() != null)
                continue;

            bound.Encapsulate(renderer.bounds);
        }
        return bound;
    }

    private void Tutorial_1(object param)
    {
        var datas = param as object[];
        tutorialStep.Clear();

        // Builds two swipe steps. The second step has no delay, so the popup closes as soon as HOW
        // is swiped.
        var step = new TutorialStep();

        step.desc = "<color=#4EA300>Swipe 'WHO'</color> to decorate\ncookies with icing!";
		step.fontSize = 6.5f;

		step.word = "WHO";

		step.isAction = true;
		step.isRectMask = true;
		step.isCircleMask = true;
        step.isHandAnimation = true;

		step.canInput = true;

		step.boardIndexs = new int[]{3 , 4 , 5};
		step.spellingOrder = new int[]{0,1,2};
		step.answerList = datas [0] as List<AnswerWord>;
		step.letterList = datas [1] as List<LetterPlate>;

		tutorialStep.Add (step);

        step = new TutorialStep();

        step.desc = "Great! <color=#4EA300>Swipe 'HOW'</color>\nto complete lettering!";
        step.fontSize = 6.5f;

        step.word = "HOW";

        step.isAction = true;
        step.isRectMask = true;
        step.isCircleMask = true;
        step.isHandAnimation = true;

        step.canInput = true;

        step.boardIndexs = new int[] { 2, 5, 8 };
        step.spellingOrder = new int[] { 1, 2, 0 };
        step.answerList = datas[0] as List<AnswerWord>;
        step.letterList = datas[1] as List<LetterPlate>;

        step.delay = 0;

        tutorialStep.Add(step);
    }

    private void Tutorial_2(object param)
    {
        var datas = param as object[];
        tutorialStep.Clear();

        var step = new TutorialStep();

        // Builds button-only steps with no board data, so datas isn't read.
        step.desc = "Amazing!\nYou found <color=#4EA300>an extra word!</color>\nJack loves extra words!";
        step.buttonText = "Extra word?";
        step.isButton = true;
        step.delay = 0;

        tutorialStep.Add(step);

        step = new TutorialStep();

        step.desc = "Extra word is <color=#4EA300>vaild word\nthat isn't part of each level.</color>\nFill Jack's cookie jar for <color=#4EA300>extra coin!</color>";

        step.isButton = true;
        step.delay = 0;

        tutorialStep.Add(step);
    }

    private void Tutorial_3(object param)
    {
        var datas = param as object[];
        tutorialStep.Clear();

        var step = new TutorialStep();

        step.desc = "<color=#4EA300>Catch butterfly </color>before it files away.\nThe more butterflies you catch,\n<color=#4EA300>the more coins you get!</color>";

        step.isButton = true;
        step.isRectMask = true;
        // Builds a single button step that raises three answer words without a finger path, with
        // the text box lowered to y -0.67.
        step.boardIndexs = new int[] { 3, 10, 17 };
        step.answerList = datas[0] as List<AnswerWord>;
        step.rootPosition = new Vector3(0, -0.67f, -5);
        step.delay = 0;

        tutorialStep.Add(step);
    }

	private void Tutorial_4(object param)
    {
        var datas = param as object[];
        tutorialStep.Clear();

        var step = new TutorialStep();

        step.desc = "Guess what?\n<color=#4EA300>Star cookies make a pair.</color>\n<color=#4EA300>Swipe 'SHE'</color> to check out.";
        step.word = "SHE";

        step.isAction = true;
        step.isRectMask = true;
        step.isCircleMask = true;
        step.isHandAnimation = true;

        step.canInput = true;

        step.boardIndexs = new int[] { 16, 24, 32 };
        step.spellingOrder = new int[] { 4, 1, 0 };
        step.answerList = datas[0] as List<AnswerWord>;
        step.letterList = datas[1] as List<LetterPlate>;
        step.rootPosition = new Vector3(0, 6.5f, -5);
        // Leaves a 3 s pause after SHE is swiped before the follow-up button step appears.
        step.delay = 3f;

        tutorialStep.Add(step);

		step = new TutorialStep();

		step.desc = "Great!\n<color=#4EA300>Use Star cookies</color> as your own <color=#4EA300>hints</color>!";

		step.isButton = true;
		step.delay = 0;

		tutorialStep.Add (step);
    }
}
