/*
 * Abstract MonoBehaviour base for tutorial steps, with most members being virtual no-op event
 * hooks that subclasses override. Each step lives on its own new GameObject, created by one of the
 * two factory methods. `CreateFromParam` finds the subclass by adding the "Tutorial_" prefix to a
 * configured name; `CreateFromType` takes the type directly and uses fixed defaults. Every
 * instance shares three static fields: a lock counter and two arrow-tracking values, which
 * `ResetStaticValues` puts back to their starting state. `Initialize` stores the tutorial line and
 * moves `CurrentState` to INITIALIZED.
 */
using UnityEngine;
using System;
using System.Reflection;

public abstract class TutorialBase : MonoBehaviour
{
	/// <summary>
	/// Of these states, only INITIALIZED is assigned in this class, by `Initialize`.
	/// </summary>
	public enum State : int
	{
		NONE,
		INITIALIZED,
		WAITING_LVUP,
		RUNNING,
	}

	protected          TutorialLine line;
	public    State          CurrentState;

	protected static readonly float      DEFAULT_CAMERA_SIZE      = 10f;
	protected static readonly float      NEAR_CAMERA_SIZE         = 6f;
	protected static readonly Vector3    GAME_ARROW_OFFSET_ON_FIELD = new Vector3( 0, 3, -15 );
	protected static readonly int[]    INIT_FIELD_ID            = new int[] { 2, 3, 1, 0 };

	/// <summary>
	/// Shared by every instance, so one step holding a lock makes `_IsLocked` return true for all
	/// the others.
	/// </summary>
	protected static int                 semaphore = 0;
	protected static int                 arrowCountOnShopButton = 0;
	protected static bool                activeArrowOnCatShop = false;

	/// <summary>
	/// Tracks whether this instance has added to `semaphore`, so `_IfUnlock` subtracts only what
	/// this instance added.
	/// </summary>
	bool                                      locked = false;
	public int                                UnlockLevel { get; private set; }
	public int                                UnlockShopLevel { get; private set; }
	public float                              Delay { get; private set; }
	public int                                AkindoShopOpen { get; private set; }
	public string                             Name { get; private set; }

	public static TutorialBase CreateFromParam( TutorialList.InnerClass param )
	{
		// The subclass name is built from the configured name, e.g. Name "Harvest" gives the type
		// "Tutorial_Harvest" in the Assembly-CSharp assembly.
		Type type = Types.GetType( "Tutorial_" + param.Name, "Assembly-CSharp" );
		// The `as` cast yields null if the added component does not derive from TutorialBase.
		TutorialBase result = new GameObject( "Tutorial: " + type.Name ).AddComponent( type ) as TutorialBase;

		result.UnlockLevel = param.UnlockLevel;
		result.UnlockShopLevel = param.UnlockShopLevel;
		result.Delay = param.Delay;
		result.AkindoShopOpen = param.AkindoShopOpen;
		result.Name = param.Name;

		return result;
	}

	/// <summary>
	/// Builds a step from a known subclass type without configuration data, using UnlockLevel 0,
	/// Delay 0, and -1 for UnlockShopLevel and AkindoShopOpen.
	/// </summary>
	public static TutorialBase CreateFromType( Type type )
	{
		TutorialBase result = new GameObject( "Tutorial: " + type.Name ).AddComponent( type ) as TutorialBase;
		result.UnlockLevel = 0;
		result.UnlockShopLevel = -1;
		result.Delay = 0f;
		result.AkindoShopOpen = -1;
		// Strips the prefix, e.g. "Tutorial_Intro" becomes "Intro"; a type name shorter than
		// "Tutorial_" makes Substring throw ArgumentOutOfRangeException.
		result.Name = type.Name.Substring( "Tutorial_".Length );
		return result;
	}

	/// <summary>
	/// The static fields outlive any single instance, so this returns them to their starting
	/// values.
	/// </summary>
	public static void ResetStaticValues()
	{
		semaphore = 0;
		arrowCountOnShopButton = 0;
		activeArrowOnCatShop = false;
	}

	protected bool _IsLocked() { return semaphore > 0; }
	/// <summary>
	/// Each call adds one to `semaphore`, but `locked` records only that at least one lock was
	/// taken.
	/// </summary>
	protected void _Lock() { ++ semaphore; locked = true; }
	/// <summary>
	/// Subtracts one, and only when this instance has set `locked`; calling it again without
	/// `_Lock` has no effect.
	/// </summary>
	protected void _IfUnlock()
	{
		if ( locked )
		{
			-- semaphore;
			locked = false;
		}
	}

	/// <summary>
	/// Overrides that replace this method must still set `line` and `CurrentState` if other code
	/// relies on them.
	/// </summary>
	public virtual void Initialize( TutorialLine line )
	{
		this.line = line;
		this.CurrentState = State.INITIALIZED;
	}

	public virtual void Setup( int progress ) {}

	// UI event handlers.
	public virtual void OnOpenShopDialog() {}
	public virtual void OnCloseShopDialog() {}
	public virtual void OnOpenShopTab( ShopType type ) {}
	public virtual void OnShopButtonReleased( string buttonName, string name, bool purchase ) {}
	public virtual void OnAssistButtonCancel( ObjectManager target ) {}
	public virtual void OnAssistButtonDecide( ObjectManager target ) {}
	public virtual void OnCloseButtonOnPanel(){}
	public virtual void OnMoveTargetObject( ObjectManager obj ) {}
	public virtual void OnFinishBGOpen(){}

	// Game event handlers.
	public virtual void OnHarvest( FieldManager field ) {}
	public virtual void OnTapField( FieldManager field ) {}
	public virtual void OnPopUpOpen( Tutorial.PopupType type ,string name) {}
	public virtual void OnPopUpClose( Tutorial.PopupType type ) {}
	public virtual void OnSeed( FieldManager field , ItemList item) {}
	public virtual void OnTapPopupItem( string itemName ) {}

	// Akindo events.
	public virtual void OnOpenPlayerShop() {}
	public virtual void OnPreOpenPlayerShop() {}
	public virtual void OnTapOrderChara() {}
	public virtual void OnClearOrder( OrderShopCharaManager cat ) {}
	public virtual void OnCancelOrder( OrderShopCharaManager cat ) {}
	public virtual void OnCloseShopOrderDialog() {}
	public virtual void OnGrowth( AnimalManager animal ) {}
	public virtual void OnGrowth( TreeManager tree ) {}
	public virtual void OnFeed( AnimalManager animal ) {}
	public virtual void OnCompletionItem( ItemList item ) {}
	public virtual void OnBuildCompletion( Tutorial.BuildingType type ) {}
	public virtual void OnTapButton( Tutorial.ButtonType type ) {}
	public virtual void OnOrderShopFinishOpen( OrderShopCharaManager cat ) {}
	public virtual void OnFruitCut( ItemList item ) {}
	public virtual void OnTreeGrowStart( TreeManager tree ) {}
	public virtual void OnTapExtendField( ExtendFieldManager extend ) {}
	public virtual void OnGetItem( ItemList itemType  ,int count )  {}
	public virtual void OnGoCat( string type) {}
	public virtual void OnFinishOpenDialog( string name ) {}
	public virtual void OnPurchaseNewCat( Character chara ) {}
	public virtual void OnPurchaseObject( ObjectManager name ) {}
	public virtual void OnPushOkRubyDialog() {}

	public virtual void OnStartEffect() {}
	public virtual void OnStopEffect() {}

	public virtual void OnOpenObjectMoveAssist( GameObject obj ) {}

	/// <summary>
	/// Returns false by default; a subclass returns true to report that it should abort.
	/// </summary>
	public virtual bool IsAbort() { return false; }

	// Reset Events
	public virtual void OnTutorialStart() {}
	public virtual void OnTutorialQuit() {}
	public virtual void OnTutorialResume( int progress ) {}
	public virtual void OnTutorialSkipFromServer() {}
}
