/*
 * Base behaviour for a UI scene: it sizes the orthographic camera to the screen, builds its child
 * component viewers from parallel id and parent arrays, and runs open, back and revert tweens.
 * Unity callbacks (Awake, Start, OnEnable, OnDisable, OnDestroy) forward to protected virtual
 * hooks that subclasses override. Setting SceneId pushes the id to every built component and
 * restores the frame view's navigation pane index, so it should follow Awake, which builds the
 * components. Queued tip messages wait for a free TipItemPosition with the same index, and hint
 * responses are shown one at a time on a 0.5 second timer.
 */
using UnityEngine;
using com.think.data.switchScene;
using com.think.messages;
using com.think.data.prefab;
using com.think.data.cache;
using System.Collections.Generic;
using System;
using com.think.data.cache.package;
using com.think.data.cache.task;
using com.think.data.cache.general;
using com.think.data.cache.cd;

public abstract class SceneViewer : MonoBehaviour
{
	/// <summary>
	/// Holds the exact name of the EndTip method below.
	/// </summary>
	public static readonly string EndTipFunctionName = "EndTip";

	public SceneManager SceneManager { get; set; }
	/// <summary>
	/// Backing field for SceneId, whose setter also runs setSceneId.
	/// </summary>
	private int sceneId;
	public int SceneId {
		get {return sceneId;}
		set {
			this.sceneId = value;
			setSceneId ();
		}
	}
	public bool IsCallRemove { get; set; }
	public ConfigItem Config { get; set; }
	public bool IsFullScreen = false;
	public bool IsExcept = false;
	
	public int[] ComponentIds;
	public Transform[] ComponentParents;
	public bool callHide = false;
	public GameObject[] hideGameObjects;
	
	protected ComponentViewer[] components;
	
    public Camera CurrentCamera
    {
        get {
            if (this.mCamera == null) {
                this.mCamera = NGUITools.FindCameraForLayer (gameObject.layer);
            }
            return this.mCamera;
        }
    }
    
    /// <summary>
    /// Fallback shown or hidden around the tweens when no FrameWorkViewScript component exists.
    /// </summary>
    public GameObject background;
	/// <summary>
	/// Set once a back or revert tween has already run _OnDestroy, so the later Unity OnDestroy
	/// does not run it a second time.
	/// </summary>
	private bool isCallOnBack = false;
	private Camera mCamera;
	
	/// <summary>
	/// Tip slots that subclasses register and the queue of messages waiting for a free slot.
	/// </summary>
	protected List<TipItemPosition> tipItemPositions;
	protected List<TipScript.TipMessage> tipMessages;
	/// <summary>
	/// Pending hint responses, drained one per AddViewTips call.
	/// </summary>
	protected List<UIHintResponse> __listHit;
	protected UnityEngine.Object mPrfabsBoxTips = null;
	
	void Awake()
	{
		this._OnAwake ();
		
		if(GameInfo.instance.SdkType == SdkType.KingTeach || GameInfo.instance.SdkType == SdkType.ImuziqicnKLT || GameInfo.instance.SdkType == SdkType.Teacher365)
		{
			Screen.SetResolution (1280, 800, true);
		}
		// Scenes marked IsExcept keep their camera size as it is.
		if (!this.IsExcept) {
			int designHeight = 720;
			if (this.IsFullScreen) {
				designHeight = 800;
			}
			int nativeWidth = Screen.width;
			int nativeHeight = Screen.height;
			float nativeRatio = (float)nativeWidth / nativeHeight;
			float designWideRatio = 1280.0f / designHeight;
			float designHighRatio = (float)nativeHeight / nativeWidth;
			float designRatio = designHeight / 1280.0f;	
			// wideRatio and highRatio are reciprocals, because each is
			// (1280/designHeight)·(height/width) or its inverse. So the non-full-screen branch,
			// which takes the larger, always gets at least 1, and the full-screen branch, which
			// takes the smaller, gets at most 1. For example, on a 1280x1024 screen with design
			// height 720, wideRatio is 1.422 and highRatio is 0.703, so the size is 1.422. With
			// design height 800 they are 1.28 and 0.781, so the full-screen size is 0.781.
			float wideRatio = designWideRatio / nativeRatio;
			float highRatio = designRatio / designHighRatio;

			if (this.IsFullScreen) {
				float fitRatio = wideRatio > highRatio ? highRatio : wideRatio;
				if (this.CurrentCamera) {
					this.CurrentCamera.orthographicSize = fitRatio;
				}
			} else {
				float fitRatio = wideRatio > highRatio ? wideRatio : highRatio;
				if (this.CurrentCamera) {
					this.CurrentCamera.orthographicSize = fitRatio;
				}
			}
		}
	}
	// Use this for initialization
	void Start ()
	{
		Debug.Log ( "SceneView:::::::Start::::::::::::::::::::::::"+gameObject+" / "+Time.time);
		this._OnStart ();
	}
	
	void OnDestroy()
	{
		Debug.Log ( "SceneView:::::::OnDestroy::::::::::::::::::::::::" + Time.time + " / " + this + " / isCallOnBack:" + isCallOnBack);
		// Skipped when OnScaleBackward or OnScaleRevert has already called _OnDestroy.
		if (!isCallOnBack) {
			this._OnDestroy ();			
		}
	}
	
	void OnEnable()
	{
		this._OnEable ();
	}
	
	void OnDisable()
	{
		this._OnDisable();
	}
	
	public virtual void OnBack()
	{
		UITweener tween = gameObject.GetComponent<UITweener> ();
	
		// Plays the tween in reverse only when _OnStart made this object the tween's receiver;
		// otherwise it tears down at once.
		if (tween != null && tween.eventReceiver == this.gameObject) {
			
			FrameWorkViewScript viewScript = GetComponentView<FrameWorkViewScript>();
			if(viewScript != null)
			{
				Utils.SetActive(viewScript.gameObject, false);
			}
			else if(background != null)
			{
				Utils.SetActive(background, false);
			}
			
			// The tween calls this method by name when it finishes, replacing the OnScaleForward
			// callback set in _OnStart.
			tween.callWhenFinished = "OnScaleBackward";
			tween.Play (false);
			
		} else {
			this.OnScaleBackward();
		}
	}
	
	public virtual void OnRevert()
	{
		UITweener tween = gameObject.GetComponent<UITweener> ();
		if (tween != null) {
			FrameWorkViewScript viewScript = GetComponentView<FrameWorkViewScript>();
			if(viewScript != null)
			{
				Utils.SetActive(viewScript.gameObject, false);
			}
			else if(background != null)
			{
				Utils.SetActive(background, false);
			}			
			tween.callWhenFinished = "OnScaleRevert";
			tween.Play (false);
		} else {
			this.OnScaleRevert();
		}
	}
	
	public virtual void OnHelp()
	{
		// Opens the help scene only when this scene's item has non-empty help text.
		SceneItem sceneItem = SceneSwitchManager.instance.GetSceneItem(sceneId);
		if (sceneItem != null && !string.IsNullOrEmpty (sceneItem.Help)) {
			HelpViewer helpViewer = this.SceneManager.loadScene<HelpViewer>(60054);
			helpViewer.ParentView =  this;
			helpViewer.HelpText = sceneItem.Help;
		}
	}
	
	protected virtual void _OnAwake()
	{
		Debug.Log("SceneViewer::::OnAwake::::::"+gameObject + Time.time);
		initComponent();
	}
	
	protected virtual void _OnStart()
	{
		Logger.Log ( "SceneViewer::::OnStart::::::"+gameObject + Time.time);
		UITweener tween = gameObject.GetComponent<UITweener> ();
		if (tween != null) {
			tween.eventReceiver = gameObject;
			tween.callWhenFinished = "OnScaleForward";
		}
		
		// Listeners are registered here and removed in OnDisable; OnEnable does not register them
		// again.
		this.registUpdateListener ();
	}
	
	protected virtual void _OnEable()
	{
		Debug.Log("SceneView::::_OnEable::"+gameObject + Time.time);
	}
	
	protected virtual void _OnDisable()
	{
		Debug.Log("SceneView::::_OnDisable::"+gameObject + Time.time);
		this.unregistUpdateListener();
	}
    
	protected virtual void _OnDestroy()
	{
		Debug.Log("SceneView::::_OnDestroy::"+gameObject + Time.time);
		// Skipped when IsCallRemove is set, so the scene is not removed from
		// SceneManager.Instance.
		if (!this.IsCallRemove) {
			SceneManager.Instance.RemoveScene(this.SceneId);
		}
		
	}

	public virtual void _OnReset()
	{
		Debug.Log("SceneView::::OnReset::"+gameObject + Time.time);
    	setFocus ();
	}
	
	/// <summary>
	/// Expects components to have been built by initComponent; until then only the navigation pane
	/// step runs.
	/// </summary>
	protected virtual void setSceneId(){
		if (components != null) {
			foreach (ComponentViewer component in components) {
				if (component != null) {
					component.SceneId = sceneId;
				}
			}
		}
		
		FrameWorkViewScript frameWorkViewScript = GetComponentView<FrameWorkViewScript>();
		if (frameWorkViewScript) {
			// A cached task entry applies only when its first element equals this SceneId. Its
			// second element, if present, is the pane index; otherwise the index is 0.
			if(GameCache.cachedSceneInfoFromTask != null)
			{
				if(GameCache.cachedSceneInfoFromTask[0] == SceneId)
				{
					if(GameCache.cachedSceneInfoFromTask.Length > 1)
					{
						frameWorkViewScript.SetNavipaneIndex(GameCache.cachedSceneInfoFromTask[1]);
					}
					else
					{
						frameWorkViewScript.SetNavipaneIndex(0);
					}
				}
			}
			else
			{
				// With no task entry, the per-scene saved index is used, and 0 when the scene has
				// none.
				byte navipaneIndex = 0;
				if (GameCache.SceneNavipaneIndexs.TryGetValue (SceneId, out navipaneIndex)) {
					frameWorkViewScript.SetNavipaneIndex (navipaneIndex);
				}
				frameWorkViewScript.SetNavipaneIndex (navipaneIndex);
			}
		}
	}
	
	/// <summary>
	/// Moves kept components under the shared cache parent and deactivates them, which detaches
	/// them from this scene's hierarchy.
	/// </summary>
	public void keepComponent()
	{
		if (components != null) {
			foreach (ComponentViewer cv in components) {
				if (cv != null && cv.IsKeep) {
					cv.transform.parent = SceneManager.Instance.cachedComponentParent;
					Utils.SetActive (cv.gameObject,false);
				}
			}
		}		
	}
	
	/// <summary>
	/// The loop runs over ComponentParents, so ComponentIds must be at least as long. An id of 0,
	/// an unknown config or a missing ComponentViewer leaves that slot null.
	/// </summary>
	private void initComponent()
	{
		if (ComponentIds != null && ComponentParents != null && ComponentParents.Length > 0 && ComponentIds.Length > 0) {
			int length = ComponentParents.Length;
			this.components = new ComponentViewer[length];
			for (int i = 0; i< length; i++) {
				if (ComponentIds [i] != 0) {
					ComponentViewer viewer = null;
					com.think.data.prefab.PrefabComponentManager.ComponentConfigItem config = PrefabComponentManager.instance.GetPrefabComponentConfig (ComponentIds [i]);
					if (config != null) {
						// When Keep is 1, one instance per id is shared through
						// SceneManager.Instance.CachedComponents. A cached instance is
						// re-parented, moved to the parent's layer and reset to zero position and
						// unit scale; on a cache miss a new instance is created and stored.
						if (config.Keep == 1) {
							GameObject cachedComponent;
							if (SceneManager.Instance.CachedComponents.TryGetValue (ComponentIds [i], out cachedComponent)) {
								if (cachedComponent != null) {
									Utils.SetActive (cachedComponent, true);
									cachedComponent.transform.parent = ComponentParents [i];
									if (cachedComponent.layer != ComponentParents [i].gameObject.layer) {
										NGUITools.SetLayer (cachedComponent, ComponentParents [i].gameObject.layer);
									}
									cachedComponent.transform.localPosition = Vector3.zero;
									cachedComponent.transform.localScale = new Vector3(1,1,1);
									viewer = cachedComponent.GetComponent<ComponentViewer> ();
								}
							} else {
								cachedComponent = Utils.getInst (ComponentParents [i].gameObject, Resources.Load (config.Path));
								SceneManager.Instance.CachedComponents.Add (ComponentIds [i], cachedComponent);
								viewer = cachedComponent.GetComponent<ComponentViewer> ();
							}
							if (viewer != null) {
								viewer.IsKeep = true;
							}
						} else {
							GameObject go = Utils.getInst (ComponentParents [i].gameObject, Resources.Load (config.Path));
							viewer = go.GetComponent<ComponentViewer> ();
						}
					}
					if (viewer != null) {
						viewer.ParentViewer = this;
						components [i] = viewer;
					}										
			}}
		}
	}
#region animation
	/// <summary>
	/// Tween-finished callback after opening; shows the frame view's background, or the fallback
	/// background.
	/// </summary>
	void OnScaleForward()
	{
		FrameWorkViewScript viewScript = GetComponentView<FrameWorkViewScript>();
		if(viewScript != null)
		{
			Utils.SetActive( viewScript .background.gameObject, true);
		}
		else if(background != null)
		{
			Utils.SetActive(background, true);
		}
	}
	
	/// <summary>
	/// Tween-finished callback after OnBack; it sets the flag before _OnDestroy so OnDestroy later
	/// skips it.
	/// </summary>
	void OnScaleBackward ()
	{
		this.SceneManager.RemoveSceneId (sceneId);
		isCallOnBack = true;
		this._OnDestroy ();
	}
	
	/// <summary>
	/// Same as OnScaleBackward, then asks SceneManager.Instance to revert to the earlier scene.
	/// </summary>
	void OnScaleRevert ()
	{
		this.SceneManager.RemoveSceneId (sceneId);
		isCallOnBack = true;
		this._OnDestroy ();
		SceneManager.Instance.revertScene ();
	}
	
	protected virtual void OnAnimation(){
		
	}
	#endregion
	
	protected virtual void registUpdateListener () {
		// Looks up each updater interface by its full name through reflection, and registers this
		// object with that interface's manager only if its runtime type implements it.
		if (this.GetType ().GetInterface ("com.think.data.cache.package.IPackageUpdater",false) != null) {
			(PackageManager.instance as IManager).regist (this as IPackageUpdater);
		}
		if (this.GetType ().GetInterface ("com.think.data.cache.task.ITaskUpdater",false) != null) {
			TaskManager.instance.regist (this as ITaskUpdater);
		}
		if (this.GetType ().GetInterface ("com.think.data.cache.general.IGeneralUpdater",false) != null) {
			GeneralManager.instance.regist (this as IGeneralUpdater);
		}	  
		if (this.GetType ().GetInterface ("com.think.data.cache.cd.ICDUpdater",false) != null) {
			(CDTimeManager.instance as IManager).regist (this as ICDUpdater);
		}	  
	}
	
	/// <summary>
	/// Mirror of registUpdateListener, run from _OnDisable.
	/// </summary>
	protected virtual void unregistUpdateListener () {
		if (this.GetType ().GetInterface ("com.think.data.cache.package.IPackageUpdater",false) != null) {
			(PackageManager.instance as IManager).unregist (this as IPackageUpdater);
		}
		if (this.GetType ().GetInterface ("com.think.data.cache.task.ITaskUpdater",false) != null) {
			TaskManager.instance.unregist (this as ITaskUpdater);
		}
		if (this.GetType ().GetInterface ("com.think.data.cache.general.IGeneralUpdater",false) != null) {
			GeneralManager.instance.unregist (this as IGeneralUpdater);
		}	  
		if (this.GetType ().GetInterface ("com.think.data.cache.cd.ICDUpdater",false) != null) {
			(CDTimeManager.instance as IManager).unregist (this as ICDUpdater);
		}	  
	}
	
	public virtual void setFocus()
	{
        Debug.Log("SceneViewer:::setFocus::::" + gameObject +" /  "+ Time.time);
		UICamera[] eventCameras = gameObject.GetComponentsInChildren<UICamera>();
	
		if(eventCameras != null)
		{
			// With exactly one event camera, focus goes through CameraMaskControl. With several,
			// focus is cleared and each camera's event mask is set to its own layer only; for
			// example, layer 8 gives 2^8 = 256.
			if(eventCameras.Length==1)
			{
	      		CameraMaskControl.SetFocus(this.gameObject);
			}
			else
			{
				CameraMaskControl.SetFocus(null);
				foreach(UICamera eventCamera in eventCameras)
				{
					eventCamera.eventReceiverMask.value = (int)System.Math.Pow (2, eventCamera.gameObject.layer);
				}
			}			
		}
		
	}
	
	public virtual void hideGameObject()
	{
		if( hideGameObjects != null)
		{
       	foreach (GameObject gObj in hideGameObjects) {
				Utils.SetActive (gObj, false);	
      	}
		}
	}
	
	public virtual void showGameObject()
	{
		if(hideGameObjects != null)
		{
			foreach (GameObject gObj in hideGameObjects) {
				Utils.SetActive (gObj, true);	
			}
		}
	}

	/// <summary>
	/// Matches the exact runtime type only, so a subclass of T is not found, and it returns the
	/// first match.
	/// </summary>
	public T GetComponentView<T>() where T:ComponentViewer
	{
		if(components != null)
		{
			foreach (ComponentViewer cv in components) {
				if (cv != null && cv.GetType () == typeof(T)) {
					return cv as T;
				}
			}
		}
		return null;
	} 	
	
	protected T AddComponent<T>(GameObject parent,int id) where T:Component
	{
		GameObject go = Utils.getInst(parent, PrefabComponentManager.instance.GetPrefabComponent (id));
		return go.GetComponent(typeof(T)) as T;
	}	
	
	protected virtual void OnSwitch (int index)
	{
		
	}
	
	/// <summary>
	/// Creates the slot list on first use; duplicates are not checked.
	/// </summary>
	public void registTipItem(TipItemPosition tip)
	{
		if(tipItemPositions == null)
		{
			tipItemPositions = new List<TipItemPosition>();
		}
		tipItemPositions.Add(tip);		
	}
	
	public void appendTip(string message,int index)
	{
		TipScript.TipMessage tm = new TipScript.TipMessage();
		tm.label = message;
		tm.index = index;
		appendTip(tm);
	}
	
	/// <summary>
	/// Ignores a message already in the queue, then tries to place the head of the queue.
	/// </summary>
	public void appendTip(TipScript.TipMessage message)
	{
		if(tipMessages == null)
		{
			tipMessages = new List<TipScript.TipMessage>();	
		}
		
		if(!tipMessages.Contains(message))
		{
			tipMessages.Add(message);
		}
		
		activeTip();
	}
	
	/// <summary>
	/// Places at most one message per call, the head of the queue. It stays queued if no free slot
	/// has its index, and EndTip retries.
	/// </summary>
	private void activeTip()
	{	
		if(tipMessages != null && tipMessages.Count> 0)
		{	
			if(this.tipItemPositions != null && this.tipItemPositions.Count> 0)
			{
					
				TipScript.TipMessage message = tipMessages[0];
				
				bool success = activeTip(message);
				if(success)
				{
					tipMessages.RemoveAt(0);
				}
			}
		}
	}
	
	/// <summary>
	/// The first free slot whose index equals the message index takes the message.
	/// </summary>
	private bool activeTip(TipScript.TipMessage message)
	{
		foreach(TipItemPosition tip in tipItemPositions)
		{
			if(tip.IsFree && tip.index == message.index)
			{
				tip.Message = message;
				return true;
			}
		}
			return false;
	}
	
	public void EndTip()
	{
		activeTip ();
	}
	
	public UIHintListResponse ResponseHint {
		set {
			SetViewTips(value);
		}
	}
	
	/// <summary>
	/// The first response's list is adopted as the queue itself; later responses are appended to
	/// it.
	/// </summary>
	protected virtual void SetViewTips(UIHintListResponse response)
	{
		if(__listHit == null)
		{
			__listHit = response.UiHintList;
		}
		else
		{
			foreach (UIHintResponse item in response.UiHintList) {
				__listHit.Add (item);
			}
		}
		AddViewHitTips();
	}
	
	protected virtual void AddViewHitTips()
	{		
		AddViewTips (gameObject);
	}
	
	/// <summary>
	/// Shows the first hint, removes it and schedules AddViewHitTips in 0.5 s, so overrides of
	/// AddViewHitTips choose the parent for later hints. For example, three hints appear at 0, 0.5
	/// and 1.0 s, and EndViewTips runs at 1.5 s.
	/// </summary>
	protected void AddViewTips(GameObject mParent)
	{		
		if(__listHit != null && __listHit.Count > 0)
		{
			AddViewTip(Param.OTHER_Tip2,mParent, __listHit[0]);
			__listHit.RemoveAt(0);			
			Invoke ("AddViewHitTips",0.5f);
		}	
		else
		{
			EndViewTips ();			
		}
	}
	
	protected virtual void AddViewTip(int prefabsId,GameObject mParent,UIHintResponse response)
	{
		AddViewTip2(prefabsId, mParent, response.WarningContent);
	}
	
	/// <summary>
	/// Does nothing when the prefab id resolves to null. The message is set only if the instance
	/// has a MoveUpAlphaTip.
	/// </summary>
	public void AddViewTip2(int prefabsId,GameObject mParent,string msg)
	{
		mPrfabsBoxTips = PrefabComponentManager.instance.GetPrefabComponent(prefabsId);
		
		if(mPrfabsBoxTips != null)
		{			
			GameObject mTipBox = Utils.getInst (mParent, mPrfabsBoxTips);			
			Utils.SetActive (mTipBox, true);
			MoveUpAlphaTip mTip = mTipBox.GetComponent<MoveUpAlphaTip> ();
			if(mTip != null)
			{
				mTip.Msg = msg;
			}
		}
	}
	
	protected virtual void EndViewTips()
	{
		
	}        
}
