using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EnvironmentScreenManager : MonoBehaviour {

	//Prefab of environment button
	public GameObject buttonPrefab;
	//Parent object for buttons
	public Transform buttonsContainer;
	//Scroll rect attached to screen
	public ScrollRect scrollArea;
	//Red border, that lets user know about current envId
	public Transform border;

	//List of environment buttons. Used to delete, activate and deactivate environments
	[HideInInspector]
	public List<GameObject> buttonsList = new List<GameObject>();

    [Space]       
    public Image BottomEnvBgImage;
    public Image BottomEnvPlatformImage;

    [Space]
	//Link to text values of environments
	public Text env_NameText;
	//Link to sprites of current viewed environment
	public Image[] env_platformImages;
	public Image[] env_wallImages;
	public Image env_bgImage;

    //Link to sprites of last viewed environment
    public Image[] oldEnv_platformImages;
	public Image[] oldEnv_wallImages;
	public Image oldEnv_bgImage;

	//Coroutine link to scroll smoothly
	Coroutine scrollCoroutine;

	//reference to EnvironmentManager
	EnvironmentManager EnvManager;

	void Start () {
		// Start may already have run through SelectEnvironmentKit; this guard stops the buttons
		// being built twice.
		if (EnvManager != null) return;
		EnvManager = GameManager.Instance.environmentManager;
		
		// Button index equals kit index; RepaintButtonLock and PreviewEnvironment rely on this.
		for (int i = 0; i < EnvManager.kits.Length; i++) {
			CreateEnvironmentButton(i);
		}

		UpdateScreen ();
	}



	/// <summary>
	/// Preview environment to view and refresh preview panels.
	/// </summary>
	public void RefreshEnvironmentScreen(EnvironmentKit environment){

        // The old images take the previous sprites before the new ones are set, so the last viewed
        // environment stays visible beside the new one.
        oldEnv_bgImage.sprite = env_bgImage.sprite;

        env_NameText.GetComponent<ZaldeTra.Localization.UILocalization>().Key = environment.key;         
		env_bgImage.sprite = environment.background;

		for (int i = 0; i < env_platformImages.Length; i++) {
            // The oldEnv arrays must be at least as long as the env arrays.
            oldEnv_platformImages[i].sprite = env_platformImages[i].sprite;
            env_platformImages[i].sprite = environment.platform.GetComponent<SpriteRenderer>().sprite;
		}

		for (int j = 0; j < env_wallImages.Length; j++) {
            oldEnv_wallImages[j].sprite = env_wallImages[j].sprite;
            env_wallImages[j].sprite = environment.wall.GetComponent<SpriteRenderer> ().sprite;
		}


        
        // Stop before Play restarts the animation from the beginning, even if it is still running.
        env_NameText.transform.parent.GetComponent<Animation>().Stop();
        env_NameText.transform.parent.GetComponent<Animation>().Play();
    }


    /// <summary>
    /// Creates environment button.
    /// </summary>
    /// <param name="id">environment id</param>
    void CreateEnvironmentButton(int id){
		GameObject tempBut = Instantiate (buttonPrefab, buttonsContainer);
		buttonsList.Add (tempBut);

		//Draw button background and platform images
		DrawButton (tempBut, id);

		//Add button and animations click listeners
		tempBut.GetComponent<Button>().onClick.RemoveAllListeners();
		// The id is captured per call, so each button selects its own kit.
		tempBut.GetComponent<Button>().onClick.AddListener(()=> SelectEnvironmentKit(id));

        Animation Anim = tempBut.AddComponent<Animation>();
        // The clips play only when called by name, not when the button appears.
        Anim.playAutomatically = false;

        AnimationClip clip1 = new AnimationClip();
        clip1.legacy = true;
        clip1.wrapMode = WrapMode.Once;

        clip1.name = "FadeInButton";
        Keyframe[] Keyframes1 = new Keyframe[2];
        Keyframes1[0] = new Keyframe(0, 0.0f);
        // The scale grows from 0 to 1 over 0.25 seconds; FadeOutButton runs the reverse.
        Keyframes1[1] = new Keyframe(0.25f, 1.0f);
        AnimationCurve Curve1 = new AnimationCurve(Keyframes1);
        clip1.SetCurve("", typeof(Transform), "localScale.x", Curve1);
        clip1.SetCurve("", typeof(Transform), "localScale.y", Curve1);
        Anim.AddClip(clip1, clip1.name);

        AnimationClip clip2 = new AnimationClip();
        clip2.legacy = true;
        clip2.wrapMode = WrapMode.Once;

        clip2.name = "FadeOutButton";
        Keyframe[] Keyframes3 = new Keyframe[2];
        Keyframes3[0] = new Keyframe(0, 1f);
        Keyframes3[1] = new Keyframe(0.25f, 0.0f);
        AnimationCurve Curve3 = new AnimationCurve(Keyframes3);
        clip2.SetCurve("", typeof(Transform), "localScale.x", Curve3);
        clip2.SetCurve("", typeof(Transform), "localScale.y", Curve3);        
        Anim.AddClip(clip2, clip2.name);        
    }

    //Preview environment to view and refresh preview panels.
    void PreviewEnvironment(int envID){
		RefreshEnvironmentScreen (EnvManager.kits[envID]);
		// The border is moved under the selected button and centred on it.
		border.SetParent (buttonsList [envID].transform);
		border.GetComponent<RectTransform> ().localPosition = Vector3.zero;
	}
		

	/// <summary>
	/// Configurate environment manager to selected environment
	/// </summary>
	/// <param name="envId">Environment identifier.</param>
	public void SelectEnvironmentKit(int envId){
        	
		if (EnvManager == null) {
			Start ();
		}
        
		//if incorrect id is given, preview environment with id of 0
		if (envId >= EnvManager.kits.Length) {
			// Ids at or past the end of the kits fall back to the first kit.
			envId = 0;
		}

		//Refresh screen, and attach border
		PreviewEnvironment (envId);

		//if current environment is selected, configurate EnvironmentManager to selected environment
		if(EnvManager.kits [envId].isOpen){
			EnvManager.SetEnvironmentKit (envId);

			//Refresh background image on bottom Panel 
			BottomEnvBgImage.sprite = EnvironmentManager.currentEnvironment.background;
			BottomEnvPlatformImage.sprite = EnvironmentManager.currentEnvironment.platform.GetComponent<SpriteRenderer>().sprite;
		}else{
            //If environment is locked , show on screen message to user
            int permanentQuestsTargetAmount = 0;
            IQuest[] Quests = GameManager.Instance.questManager.AllPermanentQuests;
            // The target shown comes from the quest whose RewardAmount equals envId. The last
            // match wins, and 0 is shown if none matches.
            for (int i = 0;i<Quests.Length;i++)            
                if(Quests[i].RewardAmount == envId)
                    permanentQuestsTargetAmount =(int)Quests[i].TargetAmount;

            GameManager.Instance.interfaceReference.ShowOnScreenMessage(MainInterfaceManager.MessageType.Quest, permanentQuestsTargetAmount.ToString(), 2f);
		}
	}

	/// <summary>
	/// Draw environment kit image on button.
	/// </summary>
	/// <param name="button">Button gameobject.</param>
	/// <param name="id">Environment id.</param>
	void DrawButton(GameObject button, int id){
		//Get image components
		Image BackgroundSprite = 	button.transform.Find ("Mask/BackgroundSprite").GetComponent<Image> ();
		Image PlatformSprite2 = 	button.transform.Find ("Mask/PlatformSprite 2").GetComponent<Image> ();
		Image platformSprite = 		button.transform.Find ("Mask/PlatformSprite").GetComponent<Image> ();
		GameObject lockSprite = 	button.transform.Find ("Mask/LockSprite").gameObject;

		//Change graphic sprites
		BackgroundSprite.sprite = EnvManager.kits[id].background;
		PlatformSprite2.sprite =  EnvManager.kits [id].platform.GetComponent<SpriteRenderer> ().sprite;
		platformSprite.sprite =   EnvManager.kits [id].platform.GetComponent<SpriteRenderer> ().sprite;
		//Set selected filters
		RepaintButtonLock (id);
	}
    
    //Repaint button to show or hide lock sprite
	public void RepaintButtonLock(int id){
		GameObject button = buttonsList [id];
		GameObject lockSprite = button.transform.Find ("Mask/LockSprite").gameObject;
		if (!EnvManager.kits [id].isOpen) {			
			button.GetComponent<Image> ().color = Color.gray;
			lockSprite.SetActive (true);
		} else {			
			button.GetComponent<Image> ().color = Color.white;
			lockSprite.SetActive (false);
		}	
	}

	//Calculates the scroll position of the given environment and scrolls there smoothly
	void CalculateScrollPosition(int id){
		// Three buttons per column. Example: 10 kits and id 7 give 2 / 3, about 0.667.
		float scrollPos = (float)(id / 3) / (float)((EnvManager.kits.Length - 1) / 3);
		if (scrollCoroutine != null) {
			StopCoroutine (scrollCoroutine);
		}
		scrollCoroutine = StartCoroutine (SmoothScroll (scrollPos));
	}

	/// <summary>
	/// Smooths the scroll.
	/// </summary>
	/// <returns>The scroll.</returns>
	/// <param name="scrollPos">Scroll position.</param>
	IEnumerator SmoothScroll(float scrollPos){		
		float step = 0;
		// The loop ends on exact equality. Step grows by 0.1 each frame, so once it reaches 1 the
		// Lerp returns the target, after about ten frames.
		while(scrollArea.horizontalNormalizedPosition != scrollPos){
			scrollArea.horizontalNormalizedPosition = Mathf.Lerp (scrollArea.horizontalNormalizedPosition, scrollPos, step);
			yield return new WaitForEndOfFrame();
			step += 0.1f;
		}
	}

	/// <summary>
	/// Updates the screen.	/// </summary>
	public void UpdateScreen(){
			// Before Start has built the buttons there is nothing to repaint or select.
			if (buttonsList.Count == 0) {
				return;
			}

			for (int i = 0; i < buttonsList.Count; i++) {				
				RepaintButtonLock (i);
			}		
		// Reselects the active environment so the preview, border and bottom panel match it.
		SelectEnvironmentKit(EnvironmentManager.currentEnvironmentID);
	}
}
