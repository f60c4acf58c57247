/*
 * Runs the inn (room) and weapon-shop screens as one state machine. UI_Inn owns the scene objects,
 * the lists and the shared helpers, and StateContext swaps instances of the nested State_*
 * classes. Each state shows its panels in Open and removes them in Close, and the next state is
 * only set up once that Close has finished. Awake loads the room and shop prefabs and builds the
 * lists. Open then loads the hand-unit characters and enters InnEnter. Button messages reach
 * UI_Inn.OnButton, which may change state and then forwards to the current state. Server replies
 * update the shared GlobalDataManager player data.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Unity drives this object through Awake and the OnButton* messages. UIController callers drive it
/// through the Open and Close overrides, which start and end a visit to the screen.
/// </summary>
public class UI_Inn : UIController
{
    /// <summary>
    /// Each value must match a nested class named "State_" plus the value, because SetupState finds
    /// the class by that name at run time. Renaming either side without the other makes the lookup
    /// fail.
    /// </summary>
    public enum State
    {
        /// <summary>
        /// UI_Inn.Close switches to None. States that animate a blur on close skip that animation
        /// when the next state is None, so tearing down the screen finishes without waiting.
        /// </summary>
        None,
        InnEnter,
        InnTop,
        InnCardEdit,
        InnWeaponEdit,
        InnUnitSell,
        InnExit,
        WeaponEnter,
        WeaponTop,
        WeaponEnhance,
        WeaponEnhanceExec,
        WeaponEvolution,
        WeaponEvolutionExec,
        WeaponSell,
        WeaponExit,
    }

    /// <summary>
    /// Holds the live State_Base object in the State property it inherits from UIInnStateContext.
    /// Beside it, it keeps the enum values of the previous and current state, so a new state's Open
    /// can choose its entry animation from where it came from.
    /// </summary>
    public class StateContext : UIInnStateContext<State_Base>
    {
        /// <summary>
        /// Assigned in UI_Inn.Awake and copied into every state that SetupState builds, so every
        /// state reaches the shared scene objects through it.
        /// </summary>
        public UI_Inn owner;
        public State m_OldState;
        public State m_CurrentState;

        /// <summary>
        /// The enum values are recorded at once, before the old state's Close has finished. While
        /// an animated Close is still running, m_CurrentState already names the target state. The
        /// old state receives a callback that builds the new one. States whose Close runs a
        /// coroutine therefore delay the setup by their animation time. Only exceptions thrown
        /// before control returns here are caught and logged together with the target state.
        /// </summary>
        public void ChangeState(State state)
        {
            this.m_OldState = this.m_CurrentState;
            this.m_CurrentState = state;

            try
            {
                // UI_Inn.Open sets State to null before its first ChangeState. On that first
                // change, no stale state from an earlier visit is closed, and setup happens
                // directly.
                if (this.State != null)
                {
                    this.State.Close(state, () =>
                    {
                        this.SetupState(state);
                    });
                }
                else
                {
                    this.SetupState(state);
                }
            }
            catch (System.Exception e)
            {
                Debug.LogError(e);
                Debug.LogError(state);
            }
        }

        void SetupState(State state)
        {
            // Every sub-panel is turned off before each new state is built, so each Open starts
            // from a clean slate and only turns on its own panels. m_PlaceInn is not touched here,
            // so each Open sets it itself.
            this.owner.m_PlaceInnTop.SetActive(false);
            this.owner.m_PlaceInnCardEdit.SetActive(false);
            this.owner.m_PlaceInnWeaponEdit.SetActive(false);

            this.owner.m_PlaceWeapon.SetActive(false);
            this.owner.m_PlaceWeaponTop.SetActive(false);
            this.owner.m_PlaceWeaponCreate.SetActive(false);
            this.owner.m_PlaceWeaponSell.SetActive(false);

            // "+" is the runtime name separator for nested types, so State.WeaponTop resolves to
            // UI_Inn+State_WeaponTop. If no class has that name, GetType returns null and
            // CreateInstance throws.
            System.Type t = System.Type.GetType("UI_Inn+State_" + state);
            State_Base s = System.Activator.CreateInstance(t) as State_Base;
            s.owner = owner;
            // Nothing in this file calls Open on a newly built state. State_Base.OnEnter forwards
            // to Open, so entering a state depends on the inherited context reacting to this
            // assignment.
            this.State = s;
        }
    }

    /// <summary>
    /// Base for every screen state. The button hooks do nothing by default and are filled in only
    /// by the states that need them.
    /// </summary>
    public class State_Base : UIInnState
    {
        public UI_Inn owner;

        public virtual void OnButton(GameObject buttonObj) { }
        public virtual void OnButtonPress(GameObject buttonObj) { }
        public virtual void OnButtonRelease(GameObject buttonObj) { }
        public virtual void OnButtonDragOut(GameObject buttonObj) { }

        /// <summary>
        /// Routes the context's enter notification to Open, so subclasses override only Open.
        /// </summary>
        public override void OnEnter()
        {
            this.Open();
        }

        public virtual void Open() { }

        /// <summary>
        /// The default Close finishes at once by calling onComplete, and that call is what builds
        /// the next state. Any override must end with base.Close or call onComplete itself, or
        /// ChangeState never sets up the next state.
        /// </summary>
        public virtual void Close(State nextState, System.Action onComplete)
        {
            if (onComplete != null)
            {
                onComplete();
            }
        }
    }

    /// <summary>
    /// An empty state used when the screen is shut down by UI_Inn.Close. Setting it up still hides
    /// every sub-panel.
    /// </summary>
    public class State_None : State_Base { }

    public class State_InnEnter : State_Base
    {
        /// <summary>
        /// Hides both menus, shows the room with its background camera and turns the shop camera
        /// off. It then plays the room's "IN" clip and moves on to InnTop once the clip stops.
        /// </summary>
        public override void Open()
        {
            Singleton<OutGameManager>.I.Menu.CloseTopMenu();
            Singleton<OutGameManager>.I.Menu.CloseBottomMenu();

            this.owner.m_PlaceInn.SetActive(true);
            this.owner.m_InnBGCamera.gameObject.SetActive(true);
            this.owner.m_WeaponShop.SetCameraActive(false);

            // PlayAnimation polls the clip once per frame. If the clip is missing or already
            // stopped, the callback runs immediately.
            this.owner.PlayAnimation(this.owner.m_InnBGAnimation, "IN", () => 
            {
                this.owner.m_StateContext.ChangeState(UI_Inn.State.InnTop);
            });
        }
    }

    /// <summary>
    /// The main room view. It shows the unit bar for the character in front (placement 0), lets the
    /// player rotate or swap character positions by button or drag, and shows tutorial talks and
    /// pointer fingers.
    /// </summary>
    public class State_InnTop : State_Base
    {
        /// <summary>
        /// Holds the finger objects that always get added, such as the deck-edit finger. The single
        /// m_TutorialFinger slot below holds whichever of the other finger tutorials applies, and
        /// each new one replaces the last.
        /// </summary>
        private List<GameObject> m_TutorialFingers = new List<GameObject>();

        // Common
        private GameObject m_TutorialFinger = null;
        private UI_SimpleTalk m_SimpleTalk = null;

        public override void Open()
        {
            Singleton<OutGameManager>.I.Menu.OpenTopMenu();
            Singleton<OutGameManager>.I.Menu.OpenBottomMenu();

            // Sets the dimming sprite to transparent, since the card-edit and weapon-edit states
            // raise its alpha while their blur runs.
            this.owner.m_InnSpriteBG.alpha = 0;
            this.owner.m_PlaceInn.SetActive(true);
            this.owner.m_PlaceInnTop.SetActive(true);
            this.owner.m_InnBGCamera.gameObject.SetActive(true);
            this.owner.m_WeaponShop.SetCameraActive(false);

            // Refreshes the characters and the unit bar before the slide-in starts, so a changed
            // hand is reloaded first.
            this.UpdateInnTopView();

            // State_InnWeaponEdit moves the characters to the "Default" layer. Coming back here
            // puts them on "Player" again.
            foreach (var charaInfo in this.owner.m_InnCharacterInfos)
            {
                if (charaInfo.m_Character != null)
                {
                    Util.SetLayerInChildren(charaInfo.m_Character.transform, "Player");
                }
            }

            // The buttons and characters slide in only when arriving from None, InnEnter,
            // InnWeaponEdit or InnCardEdit. When returning from the weapon shop (WeaponExit),
            // nothing slides and everything stays where it was.
            if ((this.owner.m_StateContext.m_OldState == State.None) ||
                (this.owner.m_StateContext.m_OldState == State.InnEnter) ||
                (this.owner.m_StateContext.m_OldState == State.InnWeaponEdit) ||
                (this.owner.m_StateContext.m_OldState == State.InnCardEdit))
            {
                Singleton<OutGameManager>.I.Menu.ScreenInTopMenu(1.0f);
                // These start offsets of ±960 are the same positions that CloseImp slides the
                // buttons out to. The tweens below bring them back to x 0 over one second, so
                // entry and exit mirror each other.
                this.owner.m_PlaceInnTopPertyButton.transform.localPosition = new Vector3(-960, 0f);
                this.owner.m_PlaceInnTopBlacksmithButton.transform.localPosition = new Vector3(960, 0);
                this.owner.m_PlaceInnTopUserInfo.transform.localPosition = new Vector3(-960, 0f);

                iTween.MoveTo(this.owner.m_PlaceInnTopPertyButton.gameObject, iTween.Hash(
                    "x", 0f,
                    "islocal", true,
                    "time", 1.0f,
                    "easetype", iTween.EaseType.easeOutQuad));

                iTween.MoveTo(this.owner.m_PlaceInnTopBlacksmithButton, iTween.Hash(
                    "x", 0f,
                    "islocal", true,
                    "time", 1.0f,
                    "easetype", iTween.EaseType.easeOutQuad));

                iTween.MoveTo(this.owner.m_PlaceInnTopUserInfo, iTween.Hash(
                    "x", 0f,
                    "islocal", true,
                    "time", 1.0f,
                    "easetype", iTween.EaseType.easeOutQuad));

                foreach (var charaInfo in this.owner.m_InnCharacterInfos)
                {
                    if (charaInfo.m_Character != null)
                    {
                        // A time of 1.0 makes every character arrive after one second whatever the
                        // distance. Parents that Open moved to PosTopCharaIn walk in from there.
                        this.owner.WalkCharacter(charaInfo, UI_Inn.CharacterInfo.CharaStandPosTable[charaInfo.m_PlacementIndex], 1.0f);
                    }
                }
            }

            // Tutorial
            this.TutorialInnTopDescription();
            // Talks and fingers are created after the layout is set, so the fingers attach to
            // buttons that are already placed.
            this.TutorialSimpleTalk();
            this.TutorialFinger();
        }

        public override void Close(State nextState, System.Action onComplete)
        {
            // States are not MonoBehaviours, so the closing coroutine runs on the owner.
            this.owner.StartCoroutine(this.CloseImp(nextState, onComplete));
        }

        /// <summary>
        /// The slide-out plays, with a one-second wait, only when going to InnCardEdit or
        /// InnWeaponEdit. For any other next state, the method goes straight to cleanup. The
        /// coroutine then does not yield and finishes inside the StartCoroutine call.
        /// </summary>
        IEnumerator CloseImp(State nextState, System.Action onComplete)
        {
            if ((nextState == State.InnCardEdit)
                || (nextState == State.InnWeaponEdit))
            {
                Singleton<OutGameManager>.I.Menu.ScreenOutTopMenu(1.0f);
                this.owner.m_PlaceInnTopPertyButton.transform.localPosition = Vector3.zero;
                this.owner.m_PlaceInnTopBlacksmithButton.transform.localPosition = Vector3.zero;
                this.owner.m_PlaceInnTopUserInfo.transform.localPosition = Vector3.zero;

                iTween.MoveTo(this.owner.m_PlaceInnTopPertyButton.gameObject, iTween.Hash(
                    "x", -960f,
                    "islocal", true,
                    "time", 1.0f,
                    "easetype", iTween.EaseType.easeOutQuad));

                iTween.MoveTo(this.owner.m_PlaceInnTopBlacksmithButton, iTween.Hash(
                    "x", 960f,
                    "islocal", true,
                    "time", 1.0f,
                    "easetype", iTween.EaseType.easeOutQuad));

                iTween.MoveTo(this.owner.m_PlaceInnTopUserInfo, iTween.Hash(
                    "x", -960f,
                    "islocal", true,
                    "time", 1.0f,
                    "easetype", iTween.EaseType.easeOutQuad));

                foreach (var charaInfo in this.owner.m_InnCharacterInfos)
                {
                    // Every slot's parent walks to PosTopCharaOut (x 10), including empty slots.
                    // WalkCharacter moves the parent even when no character is loaded.
                    this.owner.WalkCharacter(charaInfo, UI_Inn.CharacterInfo.PosTopCharaOut, 1.0f);
                }

                // The wait matches the one-second tweens, so the next state's panels appear only
                // after the slide-out ends.
                yield return new WaitForSeconds(1.0f);
            }

            // Tutorial
            foreach (var obj in m_TutorialFingers)
            {
                // Tutorial objects are destroyed on every close path, so none stays on screen in
                // the next state.
                Object.Destroy(obj);
            }
            m_TutorialFingers.Clear();

            if (m_TutorialFinger != null)
            {
                Object.Destroy(m_TutorialFinger);
                m_TutorialFinger = null;
            }
            this.DestroySimpleTalk();

            // base.Close calls onComplete, which is the callback from ChangeState that sets up the
            // next state.
            base.Close(nextState, onComplete);
        }

        /// <summary>
        /// UI_Inn.OnButton has already handled screen-level buttons by name before forwarding here,
        /// so this switch only covers the two rotation buttons.
        /// </summary>
        public override void OnButton(GameObject buttonObj)
        {
            switch (buttonObj.name)
            {
                case "Button Character Rotation L":
                    this.RotationCharacterPlacement(true);
                    break;
                case "Button Character Rotation R":
                    this.RotationCharacterPlacement(false);
                    break;
            }
        }

        /// <summary>
        /// Handles a drag from one character slot button to another. The pressed button's name ends
        /// in its placement index, and the release target is read from UICamera.lastHit. Releasing
        /// on the same slot makes the front character react, or brings a back character to the
        /// front. Releasing on a different slot rotates everyone in the direction of the drag.
        /// </summary>
        public override void OnButtonRelease(GameObject buttonObj)
        {
            if (!buttonObj.name.Contains("Button Character Select "))
            {
                return;
            }

            // The release position can fall on nothing or on a collider without a usable object.
            // Both cases end the handling quietly.
            var hit = UICamera.lastHit;
            if (hit.collider == null)
            {
                return;
            }
            if (hit.collider.gameObject == null)
            {
                return;
            }

            string startIndexString = buttonObj.name.Replace("Button Character Select ", string.Empty);
            int startIndex;
            // Only names whose remainder parses as an integer count as slot buttons. The same
            // check is applied to the release target below.
            if (!int.TryParse(startIndexString, out startIndex))
            {
                return;
            }
            CharacterInfo startInfo = this.owner.GetCharacterInfoByPlacementIndex(startIndex);

            string endIndexString = hit.collider.gameObject.name.Replace("Button Character Select ", string.Empty);
            int endIndex;
            if (!int.TryParse(endIndexString, out endIndex))
            {
                return;
            }
            CharacterInfo endInfo = this.owner.GetCharacterInfoByPlacementIndex(endIndex);

            // A drag is ignored while the pressed character is busy with a non-idle state. It is
            // also ignored while its parent still runs the tween named "walk" that WalkCharacter
            // starts, so positions cannot be reassigned mid-walk.
            if (startInfo.m_Character != null)
            {
                if (!(startInfo.m_Character.StateContext.CurrentState is CharacterStateIdle))
                {
                    return;
                }
            }

            if (startInfo.m_CharacterParent != null)
            {
                if (iTween.IsRunningByName(startInfo.m_CharacterParent, "walk"))
                {
                    return;
                }
            }

            if (startInfo.m_PlacementIndex == endInfo.m_PlacementIndex)
            {
                // Releasing on the slot where the drag began counts as a tap. At slot 0 the front
                // character reacts in place. Elsewhere the tapped character trades places with the
                // front one.
                if (startInfo.m_PlacementIndex == 0)
                {
                    // 足元の場合はモーションさせる
                    this.owner.CharacterEmotion(0);
                }
                else if (startInfo.IsValid())
                {
                    // 交差して移動する
                    ReplaceCharacterPlacement(startInfo, this.owner.GetCharacterInfoByPlacementIndex(0));
                }
            }
            else
            {
                // Only the sign of the x difference between the two stand positions is used.
                // Dragging from slot 1 (x 3.1) to slot 2 (x -4.4) gives -7.5, so isLeft is false
                // and the rotation runs the "right" way.
                var vector = UI_Inn.CharacterInfo.CharaStandPosTable[endInfo.m_PlacementIndex] - UI_Inn.CharacterInfo.CharaStandPosTable[startInfo.m_PlacementIndex];
                this.RotationCharacterPlacement(vector.x > 0);
            }
        }

        void TutorialInnTopDescription()
        {

        }

        /// <summary>
        /// Any existing talk is destroyed first, so at most one talk object exists. If several
        /// conditions in TutorialSimpleTalk hold at once, each later talk replaces the earlier one
        /// and only the last stays open.
        /// </summary>
        UI_SimpleTalk CreateSimpleTalk(GameObject parent)
        {
            this.DestroySimpleTalk();

            GameObject obj = Object.Instantiate(Resources.Load("UI/Prefabs/UI_SimpleTalk")) as GameObject;
            obj.transform.parent = parent.transform;
            obj.transform.localScale = Vector3.one;
            m_SimpleTalk = obj.GetComponent<UI_SimpleTalk>();
            return m_SimpleTalk;
        }

        void DestroySimpleTalk()
        {
            if (m_SimpleTalk != null)
            {
                Object.Destroy(m_SimpleTalk.gameObject);
                m_SimpleTalk = null;
            }
        }

        /// <summary>
        /// Three independent checks. Each needs its tutorial phase to be active and its save flag
        /// to be still unset. The close callback sets the flag, so each talk appears only once
        /// across visits.
        /// </summary>
        void TutorialSimpleTalk()
        {
            if (Singleton<GlobalDataManager>.I.m_Tutorial.IsDeckEditTutorial() &&
                !Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial("goto_deck_edit"))
            {
                UI_SimpleTalk talk = this.CreateSimpleTalk(Singleton<UIManager>.I.SystemGUIParent);
                UI_SimpleTalk.OpenInfo info = new UI_SimpleTalk.OpenInfo();
                UI_SimpleTalk.PageInfo page = new UI_SimpleTalk.PageInfo();
                page.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_DECK_GOTO_DECK_2);
                page.SetCharacter(10400010);
                info.m_PageInfos.Add(page);
                talk.Open(info, () =>
                    {
                        Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial("goto_deck_edit");
                        this.DestroySimpleTalk();
                    });
            }

            // portalへ移動するチュートリアルの会話
            if (Singleton<GlobalDataManager>.I.m_Tutorial.IsGoToPortalTutorial() &&
                !Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial("goto_portal"))
            {
                // The portal and weapon-enhance talks reopen the bottom menu before showing, so
                // the menu stays reachable during those talks.
                Singleton<OutGameManager>.I.Menu.OpenBottomMenu();

                UI_SimpleTalk talk = this.CreateSimpleTalk(Singleton<UIManager>.I.SystemGUIParent);
                UI_SimpleTalk.OpenInfo info = new UI_SimpleTalk.OpenInfo();
                UI_SimpleTalk.PageInfo page = new UI_SimpleTalk.PageInfo();
                page.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_PORTAL_GOTO_PORTAL);
                page.SetCharacter(10400010);
                info.m_PageInfos.Add(page);
                talk.Open(info, () =>
                    {
                        Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial("goto_portal");
                        this.DestroySimpleTalk();
                    });
            }

            // workshopへ移動するチュートリアルの会話
            if (Singleton<GlobalDataManager>.I.m_Tutorial.IsWeaponEnhanceTutorial() &&
                !Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial("weapon_enhance"))
            {
                Singleton<OutGameManager>.I.Menu.OpenBottomMenu();

                UI_SimpleTalk talk = this.CreateSimpleTalk(Singleton<UIManager>.I.SystemGUIParent);
                UI_SimpleTalk.OpenInfo info = new UI_SimpleTalk.OpenInfo();
                UI_SimpleTalk.PageInfo page = new UI_SimpleTalk.PageInfo();
                page.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_WEAPON_ENHANCE);
                page.SetCharacter(CardModel.Param.NPCIndex.Baron);
                info.m_PageInfos.Add(page);
                talk.Open(info, () =>
                    {
                        Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial("weapon_enhance");
                        this.DestroySimpleTalk();
                    });
            }
        }

        void TutorialFinger()
        {
            // Each finger is made from a prefab, parented to its target button at local zero with
            // unit scale, so it sits on that button.
            System.Func<GameObject, GameObject> createFinger = (parent) =>
            {
                GameObject obj = Object.Instantiate(Resources.Load("UI/Prefabs/UI_Finger")) as GameObject;
                obj.transform.parent = parent.transform;
                obj.transform.localScale = Vector3.one;
                obj.transform.localPosition = Vector3.zero;
                return obj;
            };

            // The deck-edit finger goes into the list, so it can exist alongside one of the
            // single-slot fingers below.
            if (Singleton<GlobalDataManager>.I.m_Tutorial.IsDeckEditTutorial())
            {
                m_TutorialFingers.Add(createFinger(this.owner.m_InnButtonDeckEdit.gameObject));
            }

            // These three checks share m_TutorialFinger, and a later true check destroys the
            // earlier finger. When several phases hold, the weapon-enhance finger wins over
            // weapon-equip, and weapon-equip wins over unit-enhance.
            if (Singleton<GlobalDataManager>.I.m_Tutorial.IsUnitEnahnaceTutorial())
            {
                if (m_TutorialFinger != null)
                {
                    Object.Destroy(m_TutorialFinger.gameObject);
                    m_TutorialFinger = null;
                }
                m_TutorialFinger = createFinger(this.owner.m_InnUnitBar.m_ButtonSoulBoard.gameObject);
            }

            if (Singleton<GlobalDataManager>.I.m_Tutorial.IsWeaponEquipTutorial())
            {
                if (m_TutorialFinger != null)
                {
                    Object.Destroy(m_TutorialFinger.gameObject);
                    m_TutorialFinger = null;
                }
                m_TutorialFinger = createFinger(this.owner.m_InnUnitBar.m_ButtonChangeWeapon.gameObject);
            }

            if (Singleton<GlobalDataManager>.I.m_Tutorial.IsWeaponEnhanceTutorial())
            {
                if (m_TutorialFinger != null)
                {
                    Object.Destroy(m_TutorialFinger.gameObject);
                    m_TutorialFinger = null;
                }
                m_TutorialFinger = createFinger(this.owner.m_InnButtonWeapon.gameObject);
            }
        }

        /// <summary>
        /// Reloads the characters when the current hand differs from what was last loaded. It then
        /// binds the unit bar to whoever stands at placement 0 and shows the deck-edit and
        /// weapon-shop buttons only if the tutorial allows them.
        /// </summary>
        private void UpdateInnTopView()
        {
            List<UnitModel.Param> handUnits = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits;

            // The hand counts as changed if the count differs or any position holds a different
            // ueId. The same ids in a new order, such as [a,b] becoming [b,a], also count as
            // changed.
            bool bUnitChanged = this.owner.m_LastHandUnitUeIds.Count != handUnits.Count;
            if (!bUnitChanged)
            {
                foreach (var item in this.owner.m_LastHandUnitUeIds.Select((v, i) => new { v, i }))
                {
                    // Indexing handUnits by item.i is only reached when the counts already match,
                    // so it cannot go past the end.
                    bUnitChanged |= handUnits[item.i].ueId != item.v;
                }
            }
            if (bUnitChanged)
            {
                // After the reload, every loaded character walks to the stand spot of its
                // placement index over one second.
                this.owner.LoadAsyncCharacter(handUnits, () =>
                    {
                        foreach (var charaInfo in this.owner.m_InnCharacterInfos)
                        {
                            if (charaInfo.m_Character != null)
                            {
                                this.owner.WalkCharacter(charaInfo, UI_Inn.CharacterInfo.CharaStandPosTable[charaInfo.m_PlacementIndex], 1.0f);
                            }
                        }
                    });
            }

            // m_Unit is looked up in the current deck by ueId, so an empty front slot gives null
            // and the unit bar keeps its previous contents.
            var unit = this.owner.GetCharacterInfoByPlacementIndex(0).m_Unit;
            if (unit != null)
            {
                // The stored ueId is what m_InnCurrentUnit later resolves when State_InnWeaponEdit
                // opens.
                this.owner.m_InnCurrentUnitUeId = unit.ueId;
                this.owner.m_InnUnitBar.Open(unit);
                // Going through ChangeState means InnTop's slide-out runs before the weapon-edit
                // screen appears.
                this.owner.m_InnUnitBar.m_OnClickWeaponChange = (item) =>
                    {
                        this.owner.m_StateContext.ChangeState(UI_Inn.State.InnWeaponEdit);
                    };
                this.owner.m_InnUnitBar.m_OnClickShowEnhanceTree = (item) =>
                    {
                        // This overload reuses the room character already standing in front,
                        // instead of spawning a separate model.
                        this.owner.ShowEnhanceTree(
                            this.owner.GetCharacterInfoByPlacementIndex(0).m_Character,
                            item.m_Unit, () =>
                            {
                                // TutorialFingerぶっこ抜け防止
                                if (!Singleton<GlobalDataManager>.I.m_Tutorial.IsUnitEnahnaceTutorial())
                                {
                                    // When the enhance tree closes, the single tutorial finger is
                                    // removed unless the unit-enhance tutorial is still active.
                                    if (m_TutorialFinger != null)
                                    {
                                        Object.Destroy(m_TutorialFinger);
                                        m_TutorialFinger = null;
                                    }
                                }
                            });
                    };
            }

            this.owner.m_InnButtonDeckEdit.gameObject.SetActive(Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableInnDeckEdit());
            this.owner.m_InnButtonWeapon.gameObject.SetActive(Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableInnWeaponShop());
        }

        /// <summary>
        /// Swaps the placement indices of two slots and walks both to their new stand spots at
        /// walking speed. The refresh afterwards makes the unit bar follow the new front character.
        /// For example, start at 2 and end at 0 leaves start at 0 and end at 2.
        /// </summary>
        private void ReplaceCharacterPlacement(CharacterInfo startInfo, CharacterInfo endInfo)
        {
            // Null or identical slots are ignored, so a tap on the front slot reaching here has no
            // effect.
            if (startInfo == null || endInfo == null) { return; }
            if (startInfo.m_PlacementIndex == endInfo.m_PlacementIndex) { return; }

            int tmpPlacementIndex = startInfo.m_PlacementIndex;
            startInfo.m_PlacementIndex = endInfo.m_PlacementIndex;
            endInfo.m_PlacementIndex = tmpPlacementIndex;


            this.owner.WalkCharacter(startInfo, UI_Inn.CharacterInfo.CharaStandPosTable[startInfo.m_PlacementIndex], 0);
            this.owner.WalkCharacter(endInfo, UI_Inn.CharacterInfo.CharaStandPosTable[endInfo.m_PlacementIndex], 0);
            this.UpdateInnTopView();
        }

        /// <summary>
        /// 回転して左から右にひとつずらす
        /// </summary>
        private void RotationCharacterPlacement(bool isLeft)
        {
            // Moves every occupied slot one step around a fixed cycle. Going left the cycle is
            // 0→1→3→2→0, and going right it is the reverse, 0→2→3→1→0. Each case lists the next
            // slots in cycle order, ending with the character's own slot. The first listed slot
            // that holds a character becomes the target. With slots 0, 1 and 2 filled and 3 empty,
            // going left gives 0→1, 1→2 (skipping 3) and 2→0.
            List<int> targetPlacementIndex = new List<int>();

            // Only slots that hold a unit take part. Empty slots keep their placement index and
            // never receive a character.
            var enableInnData = this.owner.m_InnCharacterInfos.FindAll(u => u.IsValid());

            // All targets are worked out from the current indices before any index is changed.
            // Changing indices inside this loop would make later lookups see the partly rotated
            // layout.
            foreach (var item in enableInnData.Select((v, i) => new { v, i }))
            {
                List<int> replacements = new List<int>();
                if (isLeft)
                {
                    switch (item.v.m_PlacementIndex)
                    {
                        case 0:
                            replacements.Add(1);
                            replacements.Add(3);
                            replacements.Add(2);
                            replacements.Add(item.v.m_PlacementIndex);
                            break;

                        case 1:
                            replacements.Add(3);
                            replacements.Add(2);
                            replacements.Add(0);
                            replacements.Add(item.v.m_PlacementIndex);
                            break;

                        case 2:
                            replacements.Add(0);
                            replacements.Add(1);
                            replacements.Add(3);
                            replacements.Add(item.v.m_PlacementIndex);
                            break;

                        case 3:
                            replacements.Add(2);
                            replacements.Add(0);
                            replacements.Add(1);
                            replacements.Add(item.v.m_PlacementIndex);
                            break;
                    }
                }
                else
                {
                    switch (item.v.m_PlacementIndex)
                    {
                        case 0:
                            replacements.Add(2);
                            replacements.Add(3);
                            replacements.Add(1);
                            replacements.Add(item.v.m_PlacementIndex);
                            break;

                        case 1:
                            replacements.Add(0);
                            replacements.Add(2);
                            replacements.Add(3);
                            replacements.Add(item.v.m_PlacementIndex);
                            break;

                        case 2:
                            replacements.Add(3);
                            replacements.Add(1);
                            replacements.Add(0);
                            replacements.Add(item.v.m_PlacementIndex);
                            break;

                        case 3:
                            replacements.Add(1);
                            replacements.Add(0);
                            replacements.Add(2);
                            replacements.Add(item.v.m_PlacementIndex);
                            break;
                    }
                }

                // GetCharacterInfoByPlacementIndex returns the first slot with that index. Because
                // the character's own slot comes last, with distinct indices from 0 to 3 every
                // occupied slot finds a target.
                foreach (var placementIndex in replacements)
                {
                    var info = this.owner.GetCharacterInfoByPlacementIndex(placementIndex);
                    if (!info.IsValid())
                    {
                        continue;
                    }
                    else
                    {
                        targetPlacementIndex.Add(placementIndex);
                        break;
                    }
                }
            }

            // The new indices are applied only when every occupied slot found a target. A slot
            // whose index falls outside 0 to 3 produces no candidates, and then nothing moves.
            if (targetPlacementIndex.Count == enableInnData.Count)
            {
                foreach (var item in enableInnData.Select((v, i) => new { v, i }))
                {
                    // Characters whose target is their current slot are skipped, so they do not
                    // start a zero-length walk.
                    if (item.v.m_PlacementIndex == targetPlacementIndex[item.i])
                    {
                        continue;
                    }

                    item.v.m_PlacementIndex = targetPlacementIndex[item.i];
                    this.owner.WalkCharacter(item.v, UI_Inn.CharacterInfo.CharaStandPosTable[item.v.m_PlacementIndex], 0);
                }
            }

            // Refreshing rebinds the unit bar to whoever now stands at placement 0.
            this.UpdateInnTopView();
        }
    }

    /// <summary>
    /// Deck editing over a blurred room. It opens the unit edit list and sends the new deck to the
    /// server when it changed. It can also be cancelled from outside when another scene change is
    /// requested.
    /// </summary>
    public class State_InnCardEdit : State_Base
    {
        private List<GameObject> m_TutorialFingers = new List<GameObject>();

        // Common
        private UI_SimpleTalk m_SimpleTalk = null;

        /// <summary>
        /// Null in normal use, so closing the list returns to InnTop. When OutGameManager asks for
        /// a scene change, the continuation it passes is stored here. The list's close callback
        /// then runs it instead of going to InnTop.
        /// </summary>
        private System.Action m_ForceAction = null;

        /// <summary>
        /// Durations of the blur tweens when opening and when closing. OpenImp and CloseImp also
        /// wait exactly this long.
        /// </summary>
        float m_BlurInTime = 0.5f;
        float m_BlurOutTime = 0.3f;

        public override void Open()
        {
            Singleton<OutGameManager>.I.Menu.CloseTopMenu();
            Singleton<OutGameManager>.I.Menu.OpenBottomMenu();

            this.owner.m_PlaceInn.SetActive(true);
            this.owner.m_PlaceInnCardEdit.SetActive(true);

            // The player camera stays off for the whole edit screen. CloseImp turns it back on
            // together with the characters.
            this.owner.m_InnPlayerCamera.gameObject.SetActive(false);

            // The overlay stays on from here until OpenImp has opened the list.
            this.owner.SetOverAll(true);

            this.owner.StartCoroutine(this.OpenImp());
        }

        IEnumerator OpenImp()
        {
            // A new BlurEffect is added on every open. CloseImp destroys it, so components do not
            // pile up on the camera.
            BlurEffect blur = this.owner.m_InnBGCamera.gameObject.AddComponent(typeof(BlurEffect)) as BlurEffect;
            blur.blurShader = Shader.Find("Hidden/BlurEffectConeTap");
            blur.blurSpread = 0;
            blur.iterations = 2;

            this.owner.m_InnSpriteBG.alpha = 0;

            // One tween value from 0 to 1 drives both the blur spread and the dimming sprite. With
            // m_InnSpriteBGAlpha at 0.5, v = 0.5 gives a spread of 0.5 and an alpha of 0.25.
            iTween.ValueTo(blur.gameObject, iTween.Hash(
                "from", 0,
                "to", 1,
                "time", m_BlurInTime,
                "onupdate", (System.Action<float>)((v) =>
                {
                    this.owner.m_InnSpriteBG.alpha = v * this.owner.m_InnSpriteBGAlpha;
                    blur.blurSpread = v;
                })
                )
            );

            // The list only opens after the blur has reached full strength.
            yield return new WaitForSeconds(m_BlurInTime);

            // The deck number at open time is kept. A deck switch made inside the list counts as a
            // change, and it is restored when the result is not sent.
            int deckNo = Singleton<GlobalDataManager>.I.m_CommonSaveData.deckNo;

            // The list calls this with a unit and its own resume callback. The unit-only
            // ShowEnhanceTree overload spawns a separate character for the tree and removes it on
            // close.
            System.Action<UnitModel.Param, System.Action> openSoulTree = (unit, onclose) =>
            {
                System.Action onsoultreeClose = () =>
                {
                    onclose();
                };
                this.owner.ShowEnhanceTree(unit, onsoultreeClose);
            };

            // The weapon-edit panel and player camera are shown only while weapon editing is open
            // from inside the deck list, and hidden again before the list resumes.
            System.Action<UnitModel.Param, System.Action> openWeaponEdit = (unit, onclose) =>
            {
                System.Action onweaponeditClose = () =>
                {
                    this.owner.m_PlaceInnWeaponEdit.SetActive(false);
                    this.owner.m_InnPlayerCamera.gameObject.SetActive(false);

                    onclose();
                };
                this.owner.m_PlaceInnWeaponEdit.SetActive(true);
                this.owner.m_InnPlayerCamera.gameObject.SetActive(true);
                this.owner.ShowWeaponEdit(unit, onweaponeditClose);
            };

            this.owner.m_InnUnitEditList.m_OpenSoulTree = openSoulTree;
            this.owner.m_InnUnitEditList.m_OpenWeaponEdit = openWeaponEdit;

            this.owner.m_InnUnitEditList.gameObject.SetActive(true);
            // The first callback argument is not used. units is the deck the list returns, or
            // null.
            this.owner.m_InnUnitEditList.Open(Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.units, (based, units) =>
                {
                    List<UnitModel.Param> handUnits = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits;

                    // A request is sent only when 1 to 4 units come back and something changed.
                    // That is the count, any position (compared by object reference), or the deck
                    // number. The count test comes first in the || chain, so the per-index
                    // comparison only runs when both lengths match and cannot read past the end of
                    // units.
                    bool needRequest = (units != null && units.Length <= 4 && units.Length > 0) && ((handUnits.Count != units.Length) || (handUnits.Where((u, i) => u != units[i]).Count() > 0) || (deckNo != Singleton<GlobalDataManager>.I.m_CommonSaveData.deckNo));

                    if (needRequest)
                    {
                        // Input is blocked while the request is in flight and released in the
                        // callback, whatever the result.
                        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
                        this.RequestDeckUpdate(units, (ret) =>
                            {
                                Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                                // A false result, from the equipment error dialog, leaves the
                                // state unchanged.
                                if (ret)
                                {
                                    if (m_ForceAction == null)
                                    {
                                        this.owner.m_StateContext.ChangeState(UI_Inn.State.InnTop);
                                    }
                                    else
                                    {
                                        m_ForceAction();
                                    }
                                }
                            });
                    }
                    else
                    {
                        // When nothing is sent, the deck number is put back to its value at open,
                        // which drops any deck switch made in the list.
                        Singleton<GlobalDataManager>.I.m_CommonSaveData.deckNo = deckNo;

                        if (m_ForceAction == null)
                        {
                            this.owner.m_StateContext.ChangeState(UI_Inn.State.InnTop);
                        }
                        else
                        {
                            m_ForceAction();
                        }
                    }
                });

            // Lets a scene change from elsewhere end this screen in an orderly way. The
            // continuation is stored and the list is cancelled, which runs the close callback
            // above and then that continuation. Close removes this hook.
            Singleton<OutGameManager>.I.m_OnChangeScene = oncomplete =>
                {
                    this.m_ForceAction = oncomplete;
                    this.owner.m_InnUnitEditList.OnCancelEvent();
                };

            this.owner.SetOverAll(false);
            this.TutorialDeckEditDescription();
        }

        /// <summary>
        /// Sends the deck number as saved at send time and the unit ids. On success the player's
        /// stock cards and decks are replaced with the server's and the decks are rebuilt.
        /// </summary>
        void RequestDeckUpdate(UnitModel.Param[] units, System.Action<bool> onComplete)
        {
            var sendParam = new DeckUpdateDeckSendParam();
            sendParam.dn = Singleton<GlobalDataManager>.I.m_CommonSaveData.deckNo;
            sendParam.SetUeids(units);

            Singleton<NetworkManager>.I.Request<DeckUpdateDeckSendParam, DeckUpdateDeck>(DeckUpdateDeck.URL, sendParam, ret =>
            {
                switch (ret.Error)
                {
                    case App.Network.Error.None:
                        Singleton<GlobalDataManager>.I.m_Player.stockCards = ret.result.cards;
                        Singleton<GlobalDataManager>.I.m_Player.decks = ret.result.decks;
                        Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();

                        if (onComplete != null)
                        {
                            onComplete(true);
                        }
                        break;
                    // This error reports false through an OK dialog instead of offering a retry.
                    case App.Network.Error.ERR_DECK_NO_SET_EQUIPMENT:
                        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, s =>
                        {
                            if (onComplete != null)
                            {
                                onComplete(false);
                            }
                        });
                        break;
                    // Any other error offers a retry of the same request, with the same callback,
                    // or leaves for the Fatal scene.
                    default:
                        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, s =>
                        {
                            if (s == Dialog.Result.Yes)
                            {
                                this.RequestDeckUpdate(units, onComplete);
                            }
                            else
                            {
                                SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                            }
                        });
                        break;
                }
            });
        }

        public override void Close(State nextState, System.Action onComplete)
        {
            // The hook is cleared before the close starts, so an outside scene change cannot
            // cancel a list that is already closing.
            Singleton<OutGameManager>.I.m_OnChangeScene = null;
            this.owner.StartCoroutine(this.CloseImp(nextState, onComplete));
        }

        IEnumerator CloseImp(State nextState, System.Action onComplete)
        {
            // The overlay covers the teardown and is turned off before base.Close.
            this.owner.SetOverAll(true);

            // Tutorial
            foreach (var obj in m_TutorialFingers)
            {
                Object.Destroy(obj);
            }
            m_TutorialFingers.Clear();

            if (m_SimpleTalk != null)
            {
                Object.Destroy(m_SimpleTalk.gameObject);
                m_SimpleTalk = null;
            }

            // The edit list is cleared and hidden before the blur fades, so it is gone during the
            // fade-out.
            this.owner.m_InnUnitEditList.Clear();
            this.owner.m_InnUnitEditList.gameObject.SetActive(false);

            BlurEffect blur = this.owner.m_InnBGCamera.gameObject.GetComponent<BlurEffect>();
            // The fade-out from 1 to 0 over m_BlurOutTime is skipped when the whole screen is
            // closing (None). The coroutine then has no yield and finishes at once.
            if (nextState != State.None)
            {
                blur.blurShader = Shader.Find("Hidden/BlurEffectConeTap");
                blur.blurSpread = 1;
                blur.iterations = 2;

                this.owner.m_InnSpriteBG.alpha = this.owner.m_InnSpriteBGAlpha;

                iTween.ValueTo(blur.gameObject, iTween.Hash(
                    "from", 1,
                    "to", 0,
                    "time", m_BlurOutTime,
                    "onupdate", (System.Action<float>)((v) =>
                    {
                        this.owner.m_InnSpriteBG.alpha = v * this.owner.m_InnSpriteBGAlpha;
                        blur.blurSpread = v;
                    })
                    )
                );

                yield return new WaitForSeconds(m_BlurOutTime);
            }

            // The blur component added in OpenImp is removed on every path.
            Object.Destroy(blur);

            this.owner.SetOverAll(false);
            this.owner.m_InnPlayerCamera.gameObject.SetActive(true);
            // Every loaded character object is set active again on leaving the edit screen.
            this.owner.m_InnCharacterInfos.ForEach(info =>
                {
                    if (info.m_Character != null)
                    {
                        info.m_Character.gameObject.SetActive(true);
                    }
                });

            base.Close(nextState, onComplete);
        }

        /// <summary>
        /// Same refresh as InnTop's UpdateInnTopView, but with no tutorial-finger handling: the
        /// enhance tree opens without a close callback.
        /// </summary>
        private void UpdateChara()
        {
            List<UnitModel.Param> handUnits = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits;

            bool bUnitChanged = this.owner.m_LastHandUnitUeIds.Count != handUnits.Count;
            if (!bUnitChanged)
            {
                foreach (var item in this.owner.m_LastHandUnitUeIds.Select((v, i) => new { v, i }))
                {
                    bUnitChanged |= handUnits[item.i].ueId != item.v;
                }
            }
            if (bUnitChanged)
            {
                this.owner.LoadAsyncCharacter(handUnits, () =>
                    {
                        foreach (var charaInfo in this.owner.m_InnCharacterInfos)
                        {
                            if (charaInfo.m_Character != null)
                            {
                                this.owner.WalkCharacter(charaInfo, UI_Inn.CharacterInfo.CharaStandPosTable[charaInfo.m_PlacementIndex], 1.0f);
                            }
                        }
                    });
            }

            var unit = this.owner.GetCharacterInfoByPlacementIndex(0).m_Unit;
            if (unit != null)
            {
                this.owner.m_InnCurrentUnitUeId = unit.ueId;
                this.owner.m_InnUnitBar.Open(unit);
                this.owner.m_InnUnitBar.m_OnClickWeaponChange = (item) =>
                    {
                        this.owner.m_StateContext.ChangeState(UI_Inn.State.InnWeaponEdit);
                    };
                this.owner.m_InnUnitBar.m_OnClickShowEnhanceTree = (item) =>
                    {
                        this.owner.ShowEnhanceTree(
                            this.owner.GetCharacterInfoByPlacementIndex(0).m_Character,
                            item.m_Unit, null);
                    };
            }
        }

        /// <summary>
        /// Runs only during a tutorial and only until the "card_edit" flag is saved. Two fingers
        /// start parked 1440 units below the list. The talk pages point finger0 at stock item 1 and
        /// then select item 1, which requires each list to show at least two items. After the talk,
        /// finger0 loops from stock to selection to show the drag. Selecting a second unit triggers
        /// the submit talk.
        /// </summary>
        void TutorialDeckEditDescription()
        {
            if (Singleton<GlobalDataManager>.I.m_Tutorial.IsTutorial())
            {
                if (!Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial("card_edit"))
                {
                    GameObject fingerObj0 = Object.Instantiate(Resources.Load("UI/Prefabs/UI_Finger")) as GameObject;
                    fingerObj0.transform.parent = this.owner.m_InnUnitEditList.transform;
                    fingerObj0.gameObject.layer = this.owner.m_InnUnitEditList.gameObject.layer;
                    fingerObj0.transform.localScale = Vector3.one;
                    // The 1440-unit downward offset keeps the fingers out of view until a page
                    // gives them a target.
                    fingerObj0.transform.localPosition = Vector3.down * 1440.0f;
                    UI_Finger finger0 = fingerObj0.GetComponent<UI_Finger>();
                    m_TutorialFingers.Add(fingerObj0);

                    GameObject fingerObj1 = Object.Instantiate(Resources.Load("UI/Prefabs/UI_Finger")) as GameObject;
                    fingerObj1.transform.parent = this.owner.m_InnUnitEditList.transform;
                    fingerObj1.gameObject.layer = this.owner.m_InnUnitEditList.gameObject.layer;
                    fingerObj1.transform.localScale = Vector3.one;
                    fingerObj1.transform.localPosition = Vector3.down * 1440.0f;
                    m_TutorialFingers.Add(fingerObj1);

                    GameObject obj = Object.Instantiate(Resources.Load("UI/Prefabs/UI_SimpleTalk")) as GameObject;
                    obj.transform.parent = Singleton<UIManager>.I.SystemGUICamera.transform;
                    obj.transform.localScale = Vector3.one;
                    m_SimpleTalk = obj.GetComponent<UI_SimpleTalk>();

                    UI_SimpleTalk.OpenInfo info = new UI_SimpleTalk.OpenInfo();

                    UI_SimpleTalk.PageInfo page0 = new UI_SimpleTalk.PageInfo();
                    page0.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_DECK_STOCK);
                    page0.SetCharacter(10400010);
                    // m_ConstTarget makes the finger follow the given item while the page is
                    // shown.
                    page0.m_OnStart = () =>
                        {
                            finger0.m_ConstTarget = this.owner.m_InnUnitEditList.StockUnitListItems[1].gameObject;
                        };
                    info.m_PageInfos.Add(page0);

                    UI_SimpleTalk.PageInfo page1 = new UI_SimpleTalk.PageInfo();
                    page1.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_DECK_SELECT);
                    page1.SetCharacter(10400010);
                    // Negating y moves this page's talk window to the opposite side of zero
                    // vertically from its default, for example 200 becomes -200.
                    page1.m_WindowPos.y *= -1;
                    page1.m_OnStart = () =>
                        {
                            finger0.m_ConstTarget = this.owner.m_InnUnitEditList.SelectUnitListItems[1].gameObject;
                        };
                    info.m_PageInfos.Add(page1);

                    // After the first talk the window is hidden but kept, since the submit talk
                    // reuses it. Clearing m_ConstTarget lets the looping tween move finger0
                    // freely.
                    m_SimpleTalk.Open(info, () =>
                        {
                            m_SimpleTalk.gameObject.SetActive(false);

                            finger0.m_ConstTarget = null;
                            fingerObj0.transform.position = this.owner.m_InnUnitEditList.StockUnitListItems[1].transform.position;
                            iTween.MoveTo(fingerObj0, iTween.Hash(
                                "position", this.owner.m_InnUnitEditList.SelectUnitListItems[1].transform.position,
                                "time", 1.5f,
                                "looptype", iTween.LoopType.loop));
                        });

                    this.owner.m_InnUnitEditList.m_OnSetSelectUnit = (item) =>
                        {
                            // The follow-up runs only once at least two units are selected.
                            // Earlier selections leave the looping hint running.
                            if (this.owner.m_InnUnitEditList.SelectUnits.Length < 2) { return; }

                            iTween.Stop(fingerObj0);
                            fingerObj0.transform.position = Vector3.down * 1440.0f;
                            fingerObj1.transform.position = Vector3.down * 1440.0f;

                            UI_SimpleTalk.OpenInfo info1 = new UI_SimpleTalk.OpenInfo();

                            UI_SimpleTalk.PageInfo page2 = new UI_SimpleTalk.PageInfo();
                            page2.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_DECK_SUBMIT_0);
                            page2.SetCharacter(10400010);
                            info1.m_PageInfos.Add(page2);

                            UI_SimpleTalk.PageInfo page3 = new UI_SimpleTalk.PageInfo();
                            page3.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_DECK_SUBMIT_1);
                            page3.SetCharacter(10400010);
                            // The second submit page moves finger0 onto the list's OK button.
                            page3.m_OnStart = () =>
                                {
                                    fingerObj0.transform.position = this.owner.m_InnUnitEditList.m_ButtonOK.transform.position;
                                };
                            info1.m_PageInfos.Add(page3);


                            m_SimpleTalk.gameObject.SetActive(true);
                            // The "card_edit" flag is saved only after the submit talk closes, so
                            // leaving earlier shows the whole tutorial again next time.
                            m_SimpleTalk.Open(info1, () =>
                                {
                                    m_SimpleTalk.gameObject.SetActive(false);
                                    Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial("card_edit");
                                });

                            // The hook removes itself after firing, so the submit talk is shown
                            // once per visit.
                            this.owner.m_InnUnitEditList.m_OnSetSelectUnit = null;
                        };
                }
            }
        }
    }

    public class State_InnSoulTree : State_Base
    {
        public override void Open()
        {
        }

        public override void Close(State nextState, System.Action onComplete)
        {
        }
    }

    /// <summary>
    /// Equips a weapon on the front unit. It blurs the room like card edit, but with fixed
    /// 0.5-second tweens. It then opens the weapon list and returns to InnTop when the list closes.
    /// </summary>
    public class State_InnWeaponEdit : State_Base
    {
        public override void Open()
        {
            Singleton<OutGameManager>.I.Menu.CloseTopMenu();
            Singleton<OutGameManager>.I.Menu.OpenBottomMenu();

            this.owner.m_PlaceInn.SetActive(true);
            this.owner.m_PlaceInnWeaponEdit.SetActive(true);

            this.owner.SetOverAll(true);

            this.owner.StartCoroutine(OpenImp());
        }

        IEnumerator OpenImp()
        {
            BlurEffect blur = this.owner.m_InnBGCamera.gameObject.AddComponent(typeof(BlurEffect)) as BlurEffect;
            blur.blurShader = Shader.Find("Hidden/BlurEffectConeTap");
            blur.blurSpread = 0;
            blur.iterations = 2;

            this.owner.m_InnSpriteBG.alpha = 0;

            iTween.ValueTo(blur.gameObject, iTween.Hash(
                "from", 0,
                "to", 1,
                "time", 0.5f,
                "onupdate", (System.Action<float>)((v) =>
                {
                    this.owner.m_InnSpriteBG.alpha = v * this.owner.m_InnSpriteBGAlpha;
                    blur.blurSpread = v;
                })
                )
            );

            yield return new WaitForSeconds(0.5f);

            // Characters are moved to the "Default" layer while weapons are edited.
            // State_InnTop.Open puts them back on "Player".
            foreach (var info in this.owner.m_InnCharacterInfos)
            {
                if (info.m_Character != null)
                {
                    Util.SetLayerInChildren(info.m_Character.transform, "Default");
                }
            }

            // The unit is resolved from the ueId that UpdateInnTopView stored, and only among hand
            // units. It is null if that unit has left the hand.
            var editUnit = this.owner.m_InnCurrentUnit;

            System.Action onClose = () =>
            {
                this.owner.m_StateContext.ChangeState(UI_Inn.State.InnTop);
            };

            // Closing the list, with or without a change, goes back to InnTop through ChangeState,
            // which runs Close_Impl below.
            this.owner.ShowWeaponEdit(editUnit, onClose);

            this.owner.SetOverAll(false);
        }

        public override void Close(State nextState, System.Action onComplete)
        {
            this.owner.StartCoroutine(this.Close_Impl(nextState, onComplete));
        }

        /// <summary>
        /// Clears and hides the weapon list, then fades the blur and dimming from 1 to 0 over 0.5
        /// seconds unless the screen is closing (None). Then it removes the blur component.
        /// </summary>
        IEnumerator Close_Impl(State nextState, System.Action onComplete)
        {
            this.owner.SetOverAll(true);

            this.owner.m_InnWeaponEditList.ClearList();
            this.owner.m_InnWeaponEditList.gameObject.SetActive(false);

            BlurEffect blur = this.owner.m_InnBGCamera.gameObject.GetComponent<BlurEffect>();
            if (nextState != State.None)
            {
                blur.blurShader = Shader.Find("Hidden/BlurEffectConeTap");
                blur.blurSpread = 1;
                blur.iterations = 2;

                this.owner.m_InnSpriteBG.alpha = this.owner.m_InnSpriteBGAlpha;

                iTween.ValueTo(blur.gameObject, iTween.Hash(
                    "from", 1,
                    "to", 0,
                    "time", 0.5f,
                    "onupdate", (System.Action<float>)((v) =>
                    {
                        this.owner.m_InnSpriteBG.alpha = v * this.owner.m_InnSpriteBGAlpha;
                        blur.blurSpread = v;
                    })
                    )
                );

                yield return new WaitForSeconds(0.5f);
            }

            Object.Destroy(blur);

            this.owner.SetOverAll(false);

            base.Close(nextState, onComplete);
        }
    }

    /// <summary>
    /// Unit selling. Its list lives under the same m_PlaceInnCardEdit panel as the deck-edit list,
    /// because Awake parents both there. Whatever the list returns, closing it goes back to InnTop.
    /// </summary>
    public class State_InnUnitSell : State_Base
    {
        public override void Open()
        {
            Singleton<OutGameManager>.I.Menu.CloseTopMenu();
            Singleton<OutGameManager>.I.Menu.OpenBottomMenu();

            this.owner.m_PlaceInn.SetActive(true);
            this.owner.m_PlaceInnCardEdit.SetActive(true);

            this.owner.m_InnUnitSellList.gameObject.SetActive(true);
            this.owner.m_InnUnitSellList.Open(Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.units, (based, units) =>
                {
                    this.owner.m_StateContext.ChangeState(UI_Inn.State.InnTop);
                });

            this.owner.SetOverAll(false);
        }

        /// <summary>
        /// Closes synchronously: the list is cleared and hidden and the next state is set up at
        /// once.
        /// </summary>
        public override void Close(State nextState, System.Action onComplete)
        {
            this.owner.m_InnUnitSellList.Clear();
            this.owner.m_InnUnitSellList.gameObject.SetActive(false);

            base.Close(nextState, onComplete);
        }
    }

    /// <summary>
    /// Leaves the inn for the Area scene. UI_Inn.OnButton turns the overlay on before switching
    /// here.
    /// </summary>
    public class State_InnExit : State_Base
    {
        public override void Open()
        {
            Singleton<OutGameManager>.I.Menu.CloseTopMenu();
            Singleton<OutGameManager>.I.Menu.CloseBottomMenu();

            this.owner.m_PlaceInn.SetActive(true);

            Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Area, true);
        }
    }

    public class State_WeaponEnter : State_Base
    {
        /// <summary>
        /// Switches from the room to the weapon shop. The room panel and background camera go off
        /// and the shop camera comes on. WeaponTop follows once the shop's In animation ends.
        /// </summary>
        public override void Open()
        {
            Singleton<OutGameManager>.I.Menu.CloseTopMenu();
            Singleton<OutGameManager>.I.Menu.CloseBottomMenu();

            this.owner.m_PlaceInn.SetActive(false);
            this.owner.m_PlaceWeapon.SetActive(true);
            this.owner.m_InnBGCamera.gameObject.SetActive(false);
            this.owner.m_WeaponShop.SetCameraActive(true);
            this.owner.m_WeaponShop.Play(UI_WeaponShop.Anim.In, () =>
                {
                    this.owner.m_StateContext.ChangeState(UI_Inn.State.WeaponTop);
                });
        }
    }

    /// <summary>
    /// The shop's main menu. It plays the Out animation of whichever sub-screen was just left,
    /// shows a finger on the enhance button during the weapon-enhance tutorial, and shows each
    /// action button only if the tutorial allows it.
    /// </summary>
    public class State_WeaponTop : State_Base
    {
        private List<GameObject> m_TutorialFingers = new List<GameObject>();

        public override void Open()
        {
            Singleton<OutGameManager>.I.Menu.CloseTopMenu();
            Singleton<OutGameManager>.I.Menu.OpenBottomMenu();

            this.owner.m_PlaceInn.SetActive(false);
            this.owner.m_PlaceWeapon.SetActive(true);
            this.owner.m_PlaceWeaponTop.SetActive(true);

            // m_OldState chooses the animation. Arriving from WeaponEnter or WeaponEnhanceExec
            // matches no case and plays nothing extra.
            switch (this.owner.m_StateContext.m_OldState)
            {
                case State.WeaponEnhance:
                    this.owner.m_WeaponShop.Play(UI_WeaponShop.Anim.Enhance_Out, null);
                    break;
                case State.WeaponEvolution:
                    this.owner.m_WeaponShop.Play(UI_WeaponShop.Anim.Evolution_Out, null);
                    break;
                case State.WeaponSell:
                    this.owner.m_WeaponShop.Play(UI_WeaponShop.Anim.Sell_Out, null);
                    break;
            }

            this.TutorialWeaponTopDescription();

            this.TutorialFinger();

            this.owner.m_WeaponButtonEnhance.gameObject.SetActive(Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableInnWeaponEnhance());
            this.owner.m_WeaponButtonEvolve.gameObject.SetActive(Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableInnWeaponEvolve());
            this.owner.m_WeaponButtonSell.gameObject.SetActive(Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableInnWeaponSell());
        }

        /// <summary>
        /// Only the tutorial fingers need removing here. The rest finishes through base.Close
        /// straight away.
        /// </summary>
        public override void Close(State nextState, System.Action onComplete)
        {
            foreach (var obj in m_TutorialFingers)
            {
                Object.Destroy(obj);
            }
            m_TutorialFingers.Clear();

            base.Close(nextState, onComplete);
        }

        void TutorialWeaponTopDescription()
        {
        }

        void TutorialFinger()
        {
            System.Func<GameObject, GameObject> createFinger = (parent) =>
            {
                GameObject obj = Object.Instantiate(Resources.Load("UI/Prefabs/UI_Finger")) as GameObject;
                obj.transform.parent = parent.transform;
                obj.transform.localScale = Vector3.one;
                obj.transform.localPosition = Vector3.zero;
                return obj;
            };

            if (Singleton<GlobalDataManager>.I.m_Tutorial.IsWeaponEnhanceTutorial())
            {
                m_TutorialFingers.Add(createFinger(this.owner.m_WeaponButtonEnhance.gameObject));
            }
        }
    }

    /// <summary>
    /// Weapon enhancement. It picks a weapon from a list, or resumes with the last enhanced one,
    /// then shows a detail panel with next-level data. A confirmed compose request moves to
    /// WeaponEnhanceExec to play the shop animation.
    /// </summary>
    public class State_WeaponEnhance : State_Base
    {
        /// <summary>
        /// The detail panel currently shown, if any. It is destroyed before a new one is made and
        /// on every exit path.
        /// </summary>
        UI_WeaponDetail m_WeaponDetail = null;

        UI_SimpleTalk m_SimpleTalk = null;

        public override void Open()
        {
            Singleton<OutGameManager>.I.Menu.CloseTopMenu();
            Singleton<OutGameManager>.I.Menu.OpenBottomMenu();

            this.owner.m_PlaceInn.SetActive(false);
            this.owner.m_PlaceWeapon.SetActive(true);
            this.owner.m_PlaceWeaponCreate.SetActive(true);

            // The shop's enhance entry animation starts with no completion callback, so the list
            // appears while it plays.
            this.owner.m_WeaponShop.Play(UI_WeaponShop.Anim.Enhance_In, null);

            this.owner.m_WeaponEnhanceList.gameObject.SetActive(true);

            // 作成後に作成した武器から始めたい場合
            if (this.owner.m_WeaponShop.m_LastEnhancedWeapon != null && this.owner.m_WeaponShop.m_LastEnhancedWeapon.wId > 0)
            {
                // The shop's remembered weapon, when set with a positive wId, takes priority over
                // the list. It is cleared before use, so the next Open, such as after cancelling
                // the detail, shows the list.
                this.owner.m_WeaponEnhanceList.ReadyToEaseInUI();
                WeaponModel.Param lastEnhancedWeapon = this.owner.m_WeaponShop.m_LastEnhancedWeapon;
                this.owner.m_WeaponShop.m_LastEnhancedWeapon = null;
                this.OpenDetailProc(lastEnhancedWeapon);

            }
            else
            {
                // The money display on the list starts at 0.
                this.owner.m_WeaponEnhanceList.UpdateMoney(0);

                List<UnitModel.Param> equipments = new List<UnitModel.Param>();
                Singleton<GlobalDataManager>.I.m_Player.decks.ForEach(deck =>
                    {
                        // equipments gathers, from every deck, the units whose uwId is not "0". A
                        // unit in several decks appears once per deck.
                        var eqList = deck.units.Where(u => u.uwId != "0");
                        equipments.AddRange(eqList);
                    });

                this.owner.m_WeaponEnhanceList.Open(Singleton<GlobalDataManager>.I.m_Player.stockWeapons, equipments, null);
                // The list reports the chosen weapon, or null when backed out. Null leads to
                // WeaponTop through OpenDetailProc.
                this.owner.m_WeaponEnhanceList.m_OnClose = (weapon) =>
                {
                    this.OpenDetailProc(weapon);
                };

                // The tutorial talk is only considered on the list path, not when resuming
                // straight into a detail.
                this.TutorialSimpleTalk();
            }
        }

        /// <summary>
        /// Opens the detail for a weapon after getting its next-level data, from the owner's cache
        /// or the server. A null weapon returns to WeaponTop.
        /// </summary>
        private void OpenDetailProc(WeaponModel.Param weapon)
        {
            if (weapon != null)
            {
                if (m_WeaponDetail != null)
                {
                    Object.Destroy(m_WeaponDetail.gameObject);
                    m_WeaponDetail = null;
                }

                this.PullWeaponCompoData(weapon, (bSuccess, LeveledUpData) =>
                    {
                        if (bSuccess)
                        {
                            OpenDetail(weapon, LeveledUpData, () =>
                            {
                                // After a successful compose, the enhance list's tutorial finger
                                // is refreshed.
                                this.owner.m_WeaponEnhanceList.UpdateTutorialFinger();
                            });
                        }
                        else
                        {
                            // 失敗した場合はTopへ戻る
                            this.owner.m_StateContext.ChangeState(UI_Inn.State.WeaponTop);
                        }
                    });
            }
            else
            {
                this.owner.m_StateContext.ChangeState(UI_Inn.State.WeaponTop);
            }
        }

        /// <summary>
        /// The detail prefab is placed under the enhance list at world origin. LeveledUpData is
        /// null when the weapon is at its level cap (see PullWeaponCompoData).
        /// </summary>
        void OpenDetail(WeaponModel.Param weapon, DeckGetCompoWeaponDataModel.Param LeveledUpData, System.Action onEnhanced)
        {
            GameObject obj = Object.Instantiate(Resources.Load("UI/Prefabs/UI_WeaponEnhanceDetail")) as GameObject;
            obj.transform.parent = this.owner.m_WeaponEnhanceList.transform;
            obj.transform.localScale = Vector3.one;
            obj.transform.position = Vector3.zero;

            m_WeaponDetail = obj.GetComponent<UI_WeaponDetail>();
            m_WeaponDetail.m_Type = UI_WeaponDetail.Type.Enhance;
            m_WeaponDetail.mNextLevelData = LeveledUpData;
            m_WeaponDetail.m_Weapon = weapon;
            // Decide with mEnoughCost asks for confirmation, and a Yes sends the compose request.
            // Without enough cost, only the first failing reason is shown: the level limit is
            // checked before gold. If neither flag is false, the dialog opens with an empty
            // message.
            m_WeaponDetail.m_OnButton = (d, bDecide) =>
            {
                if (bDecide)
                {
                    if (m_WeaponDetail.mEnoughCost)
                    {
                        string message = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_ENHANCE_CONFIRM), weapon.name);

                        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, message, sel =>
                        {
                            if (sel == Dialog.Result.No)
                            {
                                return;
                            }

                            this.RequestCompoProc(weapon, onEnhanced);
                        });
                    }
                    else
                    {
                        string message = string.Empty;

                        if (!m_WeaponDetail.mEnoughLevel)
                        {
                            message += Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_ENHANCE_WARN_LIMIT);
                        }
                        else if (!m_WeaponDetail.mEnoughGold)
                        {
                            message += Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_GOLD_SHORTAGE);
                        }

                        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, message, null);
                    }
                }
                else
                {
                    // Cancel destroys the detail and runs Open again. m_LastEnhancedWeapon was
                    // already cleared, so this rebuilds the list.
                    if (m_WeaponDetail != null)
                    {
                        Object.Destroy(m_WeaponDetail.gameObject);
                        m_WeaponDetail = null;
                    }

                    this.Open();
                }
            };
        }

        /// <summary>
        /// Sends a compose for the weapon's uwId. On success it removes the cached next-level data
        /// for the old uwId, so the next detail fetches fresh numbers. It then stores the shop
        /// animation as the pending action and switches to the exec state.
        /// </summary>
        void RequestCompoProc(WeaponModel.Param weapon, System.Action onComplete = null)
        {
            var request = new DeckCompoWeaponSendParam();
            request.uwId = weapon.uwId;

            this.RequestWeaponCompo(request, (bSuccess, weaponOld, weaponNew) =>
                {
                    if (bSuccess)
                    {
                        this.owner.m_CacheLeveledUpData.Remove(weaponOld.uwId);

                        // Must be assigned before the ChangeState below, since
                        // State_WeaponEnhanceExec.Open runs m_WeaponCreateExecAction without a
                        // null check. The first callback returns to WeaponEnhance when the
                        // animation ends. The second starts another compose on the new weapon,
                        // allowing repeated enhancement without going back to the list.
                        this.owner.m_WeaponCreateExecAction = () =>
                            {
                                this.owner.m_WeaponShop.PlayEnhance(weaponOld, weaponNew, () =>
                                {
                                    this.owner.m_StateContext.ChangeState(UI_Inn.State.WeaponEnhance);
                                }, oncomp =>
                                {
                                    this.RequestCompoProc(weaponNew, onComplete);
                                });
                            };

                        this.owner.m_StateContext.ChangeState(UI_Inn.State.WeaponEnhanceExec);

                        // The null check covers the case where this state's Close already
                        // destroyed the detail during the ChangeState above.
                        if (m_WeaponDetail != null)
                        {
                            Object.Destroy(m_WeaponDetail.gameObject);
                            m_WeaponDetail = null;
                        }

                        if (onComplete != null)
                        {
                            onComplete();
                        }
                    }
                    else if (m_WeaponDetail != null)
                    {
                        Object.Destroy(m_WeaponDetail.gameObject);
                        m_WeaponDetail = null;
                    }
                });
        }

        void PullWeaponCompoData(WeaponModel.Param weapon, System.Action<bool, DeckGetCompoWeaponDataModel.Param> onComplete)
        {
            // The cache lives on the owner, not on this state, so it survives the new state
            // objects that every ChangeState creates.
            if (this.owner.m_CacheLeveledUpData.ContainsKey(weapon.uwId))
            {
                onComplete(true, this.owner.m_CacheLeveledUpData[weapon.uwId]);
                return;
            }

            // At the level cap there is nothing to fetch, so success is reported with null data.
            // For example, level 9 with levelMax 10 requests level 10, while level 10 returns null
            // here.
            int nextLevel = weapon.level + 1;
            if (nextLevel > weapon.levelMax)
            {
                onComplete(true, null);
                return;
            }

            var request = new DeckGetCompoWeaponDataSendParam();
            request.wId = weapon.weaponId;
            request.level = nextLevel;

            // Input is blocked until a successful reply. On error it stays blocked while the retry
            // dialog is open, and a retry sets it again.
            Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

            Singleton<NetworkManager>.I.Request<DeckGetCompoWeaponDataSendParam, DeckGetCompoWeaponDataModel>(DeckGetCompoWeaponDataModel.URL, request, ret =>
            {
                switch (ret.Error)
                {
                    case App.Network.Error.None:
                        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                        // The reply is cached under uwId. The ContainsKey check above keeps Add
                        // from meeting a key that is already present on this path.
                        this.owner.m_CacheLeveledUpData.Add(weapon.uwId, ret.result);
                        onComplete(true, ret.result);
                        break;
                    default:
                        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, sel =>
                        {
                            if (sel == Dialog.Result.Yes)
                            {
                                this.PullWeaponCompoData(weapon, onComplete);
                            }
                            else
                            {
                                SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                            }
                        });
                        break;
                }
            });
        }

        /// <summary>
        /// A variant without cache or retry: input is unblocked and the result is passed on, with
        /// false and null on any error.
        /// </summary>
        void RequestWeaponCompoData(DeckGetCompoWeaponDataSendParam sendParam, System.Action<bool, DeckGetCompoWeaponDataModel.Param> onComplete)
        {
            Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

            Singleton<NetworkManager>.I.Request<DeckGetCompoWeaponDataSendParam, DeckGetCompoWeaponDataModel>(DeckGetCompoWeaponDataModel.URL, sendParam, ret =>
            {
                switch (ret.Error)
                {
                    case App.Network.Error.None:
                        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                        onComplete(true, ret.result);
                        break;

                    default:
                        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                        onComplete(false, null);
                        break;
                }
            });
        }

        /// <summary>
        /// On success, the old entry with the sent uwId is swapped for the server's new weapon.
        /// Remove then Add puts the new weapon at the end of the stock list. The decks are rebuilt
        /// from the updated stock, and gold and the top menu are refreshed.
        /// </summary>
        void RequestWeaponCompo(DeckCompoWeaponSendParam sendParam, System.Action<bool, WeaponModel.Param, WeaponModel.Param> onComplete)
        {
            Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

            Singleton<NetworkManager>.I.Request<DeckCompoWeaponSendParam, DeckCompoWeaponModel>(DeckCompoWeaponModel.URL, sendParam, ret =>
            {
                switch (ret.Error)
                {
                    case App.Network.Error.None:
                        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                        WeaponModel.Param oldWeapon = Singleton<GlobalDataManager>.I.m_Player.stockWeapons.Find(w => w.uwId == sendParam.uwId);
                        WeaponModel.Param newWeapon = ret.result.weapon;

                        // ストックしている武器を入れ替える
                        Singleton<GlobalDataManager>.I.m_Player.stockWeapons.Remove(oldWeapon);
                        Singleton<GlobalDataManager>.I.m_Player.stockWeapons.Add(newWeapon);
                        Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();

                        // Gold is taken from the server reply, not worked out locally.
                        Singleton<GlobalDataManager>.I.m_Player.status.gold = ret.result.money;
                        Singleton<OutGameManager>.I.Menu.RefreshTopMenu();

                        onComplete(true, oldWeapon, newWeapon);
                        break;
                    default:
                        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, s =>
                        {
                            if (s == Dialog.Result.Yes)
                            {
                                this.RequestWeaponCompo(sendParam, onComplete);
                            }
                            else
                            {
                                SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                            }
                        });
                        break;
                }
            });
        }

        /// <summary>
        /// Removes the detail, the list contents and any tutorial talk, then finishes at once
        /// through base.Close.
        /// </summary>
        public override void Close(State nextState, System.Action onComplete)
        {
            if (m_WeaponDetail != null)
            {
                Object.Destroy(m_WeaponDetail.gameObject);
                m_WeaponDetail = null;
            }

            this.owner.m_WeaponEnhanceList.ClearList();
            this.owner.m_WeaponEnhanceList.gameObject.SetActive(false);

            this.DestroySimpleTalk();

            base.Close(nextState, onComplete);
        }

        /// <summary>
        /// A two-page talk shown once, after the weapon-enhance tutorial phase ends, until the
        /// "weapon_enhance_end" flag is saved.
        /// </summary>
        void TutorialSimpleTalk()
        {
            // weaponEndチュートリアルの会話
            if (Singleton<GlobalDataManager>.I.m_Tutorial.IsWeaponEnhanceTutorialEnd() &&
                !Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial("weapon_enhance_end"))
            {
                Singleton<OutGameManager>.I.Menu.OpenBottomMenu();

                UI_SimpleTalk talk = this.CreateSimpleTalk(Singleton<UIManager>.I.SystemGUIParent);
                UI_SimpleTalk.OpenInfo info = new UI_SimpleTalk.OpenInfo();
                UI_SimpleTalk.PageInfo page0 = new UI_SimpleTalk.PageInfo();
                UI_SimpleTalk.PageInfo page1 = new UI_SimpleTalk.PageInfo();
                page0.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_WEAPON_END_0);
                page0.SetCharacter(CardModel.Param.NPCIndex.Baron);
                info.m_PageInfos.Add(page0);
                page1.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_WEAPON_END_1);
                page1.SetCharacter(CardModel.Param.NPCIndex.Baron);
                info.m_PageInfos.Add(page1);
                talk.Open(info, () =>
                    {
                        Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial("weapon_enhance_end");
                        this.DestroySimpleTalk();
                    });
            }
        }

        /// <summary>
        /// Same single-instance rule as in InnTop: any earlier talk is destroyed before a new one
        /// is made.
        /// </summary>
        UI_SimpleTalk CreateSimpleTalk(GameObject parent)
        {
            this.DestroySimpleTalk();

            GameObject obj = Object.Instantiate(Resources.Load("UI/Prefabs/UI_SimpleTalk")) as GameObject;
            obj.transform.parent = parent.transform;
            obj.transform.localScale = Vector3.one;
            m_SimpleTalk = obj.GetComponent<UI_SimpleTalk>();
            return m_SimpleTalk;
        }

        void DestroySimpleTalk()
        {
            if (m_SimpleTalk != null)
            {
                Object.Destroy(m_SimpleTalk.gameObject);
                m_SimpleTalk = null;
            }
        }
    }

    /// <summary>
    /// Hides both menus and runs the pending action stored by the enhance or evolution state. That
    /// action plays the shop animation and chooses the next state.
    /// </summary>
    public class State_WeaponEnhanceExec : State_Base
    {
        public override void Open()
        {
            Singleton<OutGameManager>.I.Menu.CloseTopMenu();
            Singleton<OutGameManager>.I.Menu.CloseBottomMenu();

            this.owner.m_PlaceInn.SetActive(false);
            this.owner.m_PlaceWeapon.SetActive(true);

            // The action comes from the previous state, so entering this state any other way
            // requires the action to have been set beforehand.
            this.owner.m_WeaponCreateExecAction();
        }
    }

    public class State_WeaponEvolution : State_Base
    {
        UI_WeaponDetail m_WeaponDetail = null;

        /// <summary>
        /// Weapon evolution. It shares the m_PlaceWeaponCreate panel with enhancement, and the
        /// panel holds both lists. A selected weapon opens an evolution detail. A confirmed request
        /// hands off to WeaponEvolutionExec.
        /// </summary>
        public override void Open()
        {
            Singleton<OutGameManager>.I.Menu.CloseTopMenu();
            Singleton<OutGameManager>.I.Menu.OpenBottomMenu();

            this.owner.m_PlaceInn.SetActive(false);
            this.owner.m_PlaceWeapon.SetActive(true);
            this.owner.m_PlaceWeaponCreate.SetActive(true);

            this.owner.m_WeaponShop.Play(UI_WeaponShop.Anim.Evolution_In, null);

            // Built once per Open. Cancelling a detail reopens the list with this same equipment
            // snapshot.
            List<UnitModel.Param> equipments = new List<UnitModel.Param>();
            Singleton<GlobalDataManager>.I.m_Player.decks.ForEach(deck =>
                {
                    var eqList = deck.units.Where(u => u.uwId != "0");
                    equipments.AddRange(eqList);
                });

            this.owner.m_WeaponEvolutionList.gameObject.SetActive(true);
            this.owner.m_WeaponEvolutionList.UpdateMoney(0);
            this.owner.m_WeaponEvolutionList.Open(Singleton<GlobalDataManager>.I.m_Player.stockWeapons, equipments, null);
            this.owner.m_WeaponEvolutionList.m_OnClose = (weapon) =>
            {
                if (weapon != null)
                {
                    if (m_WeaponDetail != null)
                    {
                        Object.Destroy(m_WeaponDetail.gameObject);
                        m_WeaponDetail = null;
                    }

                    GameObject obj = Object.Instantiate(Resources.Load("UI/Prefabs/UI_WeaponEvolutionDetail")) as GameObject;
                    obj.transform.parent = this.owner.m_WeaponEvolutionList.transform;
                    obj.transform.localScale = Vector3.one;
                    obj.transform.position = Vector3.zero;

                    m_WeaponDetail = obj.GetComponent<UI_WeaponDetail>();
                    m_WeaponDetail.m_Type = UI_WeaponDetail.Type.Evolve;
                    m_WeaponDetail.m_Weapon = weapon;
                    m_WeaponDetail.m_OnButton = (d, bDecide) =>
                        {
                            if (bDecide)
                            {
                                // Evolution needs both enough cost and an evolution target. The
                                // warning shows only the first failing reason in the order: no
                                // evolution, level too low, gold, material.
                                if (m_WeaponDetail.mEnoughCost && m_WeaponDetail.mHasEvolution)
                                {
                                    string message = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_EVOL_CONFIRM), weapon.name);

                                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, message, sel =>
                                     {
                                         if (sel == Dialog.Result.No)
                                         {
                                             return;
                                         }

                                         var request = new DeckEvolveWeaponSendParam();
                                         request.uwId = weapon.uwId;

                                         this.RequestWeaponEvolve(request, (bSuccess, weaponOld, weaponNew) =>
                                             {
                                                 if (bSuccess)
                                                 {
                                                     // Set before switching to the exec state, which runs
                                                     // it. When the evolution animation ends, control
                                                     // comes back to this screen.
                                                     this.owner.m_WeaponCreateExecAction = () =>
                                                     {
                                                         this.owner.m_WeaponShop.PlayEvolution(weaponOld, weaponNew, () =>
                                                         {
                                                             this.owner.m_StateContext.ChangeState(UI_Inn.State.WeaponEvolution);
                                                         }, null);
                                                     };

                                                     this.owner.m_StateContext.ChangeState(UI_Inn.State.WeaponEvolutionExec);

                                                     if (m_WeaponDetail != null)
                                                     {
                                                         Object.Destroy(m_WeaponDetail.gameObject);
                                                         m_WeaponDetail = null;
                                                     }

                                                     // Reloads the weapon model of whichever room
                                                     // character's unit now holds this uwId. It does
                                                     // nothing if no room character has it.
                                                     this.owner.LoadCharacterWeapon(weaponNew);
                                                 }
                                                 else if (m_WeaponDetail != null)
                                                 {
                                                     Object.Destroy(m_WeaponDetail.gameObject);
                                                     m_WeaponDetail = null;
                                                 }
                                             });
                                     });
                                }
                                else
                                {
                                    string message = string.Empty;
                                    if (!m_WeaponDetail.mHasEvolution)
                                    {
                                        message += Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_EVOL_WARN_LIMIT);
                                    }
                                    else if (!m_WeaponDetail.mEnoughLevel)
                                    {
                                        message += Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_EVOL_WARN_LESS_LV);
                                    }
                                    else if (!m_WeaponDetail.mEnoughGold)
                                    {
                                        message += Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_GOLD_SHORTAGE);
                                    }
                                    else if (!m_WeaponDetail.mEnoughMaterial)
                                    {
                                        message += Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_EVOL_WARN_LESS_RUNE);
                                    }

                                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, message, null);
                                }
                            }
                            else
                            {
                                // Cancel destroys the detail and reopens the list, staying in this
                                // state.
                                if (m_WeaponDetail != null)
                                {
                                    Object.Destroy(m_WeaponDetail.gameObject);
                                    m_WeaponDetail = null;
                                }
                                this.owner.m_WeaponEvolutionList.Open(Singleton<GlobalDataManager>.I.m_Player.stockWeapons, equipments, null);
                            }
                        };

                    m_WeaponDetail.Open();
                }
                else
                {
                    this.owner.m_StateContext.ChangeState(UI_Inn.State.WeaponTop);
                }
            };
        }

        /// <summary>
        /// Same flow as RequestWeaponCompo, with one difference. Achievements from the reply are
        /// reported after onComplete, so the state change has already started by then.
        /// </summary>
        void RequestWeaponEvolve(DeckEvolveWeaponSendParam sendParam, System.Action<bool, WeaponModel.Param, WeaponModel.Param> onComplete)
        {
            Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

            Singleton<NetworkManager>.I.Request<DeckEvolveWeaponSendParam, DeckEvolveWeaponModel>(DeckEvolveWeaponModel.URL, sendParam, ret =>
            {
                switch (ret.Error)
                {
                    case App.Network.Error.None:
                        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                        WeaponModel.Param oldWeapon = Singleton<GlobalDataManager>.I.m_Player.stockWeapons.Find(w => w.uwId == sendParam.uwId);
                        WeaponModel.Param newWeapon = ret.result.weapon;

                        // ストックしている武器を入れ替える
                        Singleton<GlobalDataManager>.I.m_Player.stockWeapons.Remove(oldWeapon);
                        Singleton<GlobalDataManager>.I.m_Player.stockWeapons.Add(newWeapon);
                        Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();

                        Singleton<GlobalDataManager>.I.m_Player.status.gold = ret.result.money;
                        Singleton<OutGameManager>.I.Menu.RefreshTopMenu();

                        onComplete(true, oldWeapon, newWeapon);

                        NetworkNative.unlockAchievements(ret.result.achievements);
                        break;
                    default:
                        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, s =>
                        {
                            if (s == Dialog.Result.Yes)
                            {
                                this.RequestWeaponEvolve(sendParam, onComplete);
                            }
                            else
                            {
                                SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                            }
                        });
                        break;
                }
            });
        }

        /// <summary>
        /// Removes the detail and clears and hides the evolution list before finishing straight
        /// away.
        /// </summary>
        public override void Close(State nextState, System.Action onComplete)
        {
            if (m_WeaponDetail != null)
            {
                Object.Destroy(m_WeaponDetail.gameObject);
                m_WeaponDetail = null;
            }

            this.owner.m_WeaponEvolutionList.ClearList();
            this.owner.m_WeaponEvolutionList.gameObject.SetActive(false);

            base.Close(nextState, onComplete);
        }
    }

    /// <summary>
    /// Reuses the exec behaviour, so evolution runs the same pending-action mechanism as
    /// enhancement.
    /// </summary>
    public class State_WeaponEvolutionExec : State_WeaponEnhanceExec
    {
        public override void Open()
        {
            base.Open();
            this.owner.m_PlaceInn.SetActive(false);
        }
    }

    /// <summary>
    /// Weapon selling. It picks one weapon from the list, confirms with its name and sMoney, sends
    /// a sell request for that single weapon, reports the result and returns to WeaponTop.
    /// </summary>
    public class State_WeaponSell : State_Base
    {
        public override void Open()
        {
            Singleton<OutGameManager>.I.Menu.CloseTopMenu();
            Singleton<OutGameManager>.I.Menu.OpenBottomMenu();

            this.owner.m_PlaceInn.SetActive(false);
            this.owner.m_PlaceWeapon.SetActive(true);
            this.owner.m_PlaceWeaponSell.SetActive(true);

            this.owner.m_WeaponShop.Play(UI_WeaponShop.Anim.Sell_In, null);

            List<UnitModel.Param> equipments = new List<UnitModel.Param>();
            Singleton<GlobalDataManager>.I.m_Player.decks.ForEach(deck =>
                {
                    var eqList = deck.units.Where(u => u.uwId != "0");
                    equipments.AddRange(eqList);
                });

            this.owner.m_WeaponSellList.gameObject.SetActive(true);
            this.owner.m_WeaponSellList.UpdateMoney(0);
            this.owner.m_WeaponSellList.Open(Singleton<GlobalDataManager>.I.m_Player.stockWeapons, equipments, null);
            this.owner.m_WeaponSellList.m_OnClose = (weapon) =>
                {
                    if (weapon != null)
                    {
                        string message = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_SELL_CONFIRM), weapon.name, weapon.sMoney);

                        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, message, sel =>
                        {
                            // Answering No reopens the list with the same equipment snapshot
                            // instead of leaving the screen.
                            if (sel == Dialog.Result.No)
                            {
                                this.owner.m_WeaponSellList.Open(Singleton<GlobalDataManager>.I.m_Player.stockWeapons, equipments, null);
                                return;
                            }

                            var materialWeapons = new List<WeaponModel.Param>();
                            materialWeapons.Add(weapon);

                            var request = new DeckSellWeaponSendParam();
                            // The request carries a list of material weapon ids. Here that list
                            // holds just the chosen weapon.
                            request.SetMaterialUwIds(materialWeapons);

                            this.RequestWeaponSell(request, weapon.name);
                        });
                    }
                    else
                    {
                        this.owner.m_StateContext.ChangeState(UI_Inn.State.WeaponTop);
                    }
                };
        }

        void RequestWeaponSell(DeckSellWeaponSendParam sendParam, string soldWeaponName)
        {
            // Input stays blocked until each branch releases it. In the error branches that
            // happens only in the dialog callback, so it stays blocked while the dialog is open.
            Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

            Singleton<NetworkManager>.I.Request<DeckSellWeaponSendParam, DeckSellWeaponModel>(DeckSellWeaponModel.URL, sendParam, ret =>
            {
                switch (ret.Error)
                {
                    case App.Network.Error.None:
                        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                        Singleton<GlobalDataManager>.I.m_Player.status.gold = ret.result.money;
                        this.owner.m_WeaponSellList.UpdateMoney(ret.result.sellMoney);
                        Singleton<OutGameManager>.I.Menu.RefreshTopMenu();

                        // The whole stock is replaced with the server's list, not edited locally,
                        // and the decks are rebuilt from it.
                        Singleton<GlobalDataManager>.I.m_Player.stockWeapons = ret.result.weapons;
                        Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();

                        Singleton<SoundManager>.I.Play(SoundManager.SE.sell, false);

                        // The completion message puts the weapon name in {0} and the server's sale
                        // amount in {1}.
                        string message = string.Format("{0}を\n{1}ゴールド\nで売却しました。", soldWeaponName, ret.result.sellMoney);

                        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, message, s =>
                        {
                            this.owner.m_StateContext.ChangeState(UI_Inn.State.WeaponTop);
                        });
                        break;
                    // These two errors end in an OK dialog and a return to WeaponTop, with no
                    // retry.
                    case App.Network.Error.ERR_DECK_EMPTY_WEAPON_ID:
                    case App.Network.Error.ERR_DECK_NOT_SELL_WEAPON:
                        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, s =>
                            {
                                Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                                this.owner.m_StateContext.ChangeState(UI_Inn.State.WeaponTop);
                            });
                        break;
                    default:
                        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, s =>
                            {
                                if (s == Dialog.Result.Yes)
                                {
                                    this.RequestWeaponSell(sendParam, soldWeaponName);
                                }
                                else
                                {
                                    Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                                    SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                                }
                            });
                        break;
                }
            });
        }

        public override void Close(State nextState, System.Action onComplete)
        {
            this.owner.m_WeaponSellList.ClearList();
            this.owner.m_WeaponSellList.gameObject.SetActive(false);

            base.Close(nextState, onComplete);
        }
    }

    /// <summary>
    /// Plays the shop's Out animation and then returns to InnTop. WeaponExit is not in InnTop's
    /// slide-in list, so the room buttons are not slid in again.
    /// </summary>
    public class State_WeaponExit : State_Base
    {
        public override void Open()
        {
            Singleton<OutGameManager>.I.Menu.CloseTopMenu();
            Singleton<OutGameManager>.I.Menu.CloseBottomMenu();

            this.owner.m_PlaceInn.SetActive(false);

            this.owner.m_WeaponShop.Play(UI_WeaponShop.Anim.Out, () =>
                {
                    this.owner.m_StateContext.ChangeState(UI_Inn.State.InnTop);
                });
        }

        public override void Close(State nextState, System.Action onComplete)
        {
            base.Close(nextState, onComplete);
        }
    }

    /// <summary>
    /// One room slot. The slot's index in m_InnCharacterInfos never changes. Which stand spot it
    /// occupies is given by m_PlacementIndex, which rotation and swaps reassign.
    /// </summary>
    [System.Serializable]
    public class CharacterInfo
    {
        /// <summary>
        /// The ueId of the unit shown in this slot. An empty value marks the slot as empty (see
        /// IsValid).
        /// </summary>
        public string m_UeId;
        /// <summary>
        /// Kept with m_UeId so that LoadAsyncCharacter respawns the model when the unit's model
        /// path changes, even if the ueId stays the same.
        /// </summary>
        public string m_ModelPath = string.Empty;
        /// <summary>
        /// The spawned character. It sits at local zero under m_CharacterParent.
        /// </summary>
        public Player m_Character;
        /// <summary>
        /// The object that WalkCharacter actually moves. The character rides along as its child.
        /// </summary>
        public GameObject m_CharacterParent;
        public int m_Index;
        /// <summary>
        /// Index into CharaStandPosTable. The unit at 0 is the front unit shown in the unit bar.
        /// </summary>
        public int m_PlacementIndex;

        /// <summary>
        /// Stand spots indexed by placement index. Entries 0 to 3 are the four room positions that
        /// Awake's four slots use. Entries 4 and 5 sit 100 units along x.
        /// </summary>
        static public Vector3[] CharaStandPosTable = new Vector3[6] { new Vector3(-1.2f, 0, -1.8f), new Vector3(3.1f, 0, -11.0f), new Vector3(-4.4f, 0, -17.0f), new Vector3(0.75f, 0, -27.0f), new Vector3(100f, 0, 0f), new Vector3(100f, 0, 0f) };
        /// <summary>
        /// Parents start at x -10 when the screen opens. They walk from here to their stand spots,
        /// and to PosTopCharaOut (x 10) when InnTop slides out.
        /// </summary>
        static public Vector3 PosTopCharaIn = new Vector3(-10.0f, 0, -1.8f);
        static public Vector3 PosTopCharaOut = new Vector3(10f, 0, -1.8f);

        public bool IsValid()
        {
            return !string.IsNullOrEmpty(this.m_UeId);
        }

        public UnitModel.Param m_Unit
        {
            get
            {
                // Searches all units of the current deck, not only the hand, on every access. It
                // returns null when no unit has this ueId.
                return Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.units.Find(u => u.ueId == this.m_UeId);
            }
        }
    }

    /// <summary>
    /// The context is created here so it exists before Awake runs. Awake then sets its owner.
    /// </summary>
    public UI_Inn()
    {
        this.m_StateContext = new StateContext();
    }

    StateContext m_StateContext = null;

    [SerializeField]
    GameObject m_PlaceInn;

    [SerializeField]
    GameObject m_PlaceInnTop;

    [SerializeField]
    GameObject m_PlaceInnTopPertyButton;

    [SerializeField]
    GameObject m_PlaceInnTopBlacksmithButton;

    [SerializeField]
    GameObject m_PlaceInnTopUserInfo;

    [SerializeField]
    GameObject m_PlaceInnCardEdit;

    [SerializeField]
    GameObject m_PlaceInnWeaponEdit;

    [SerializeField]
    GameObject m_PlaceWeapon;

    [SerializeField]
    GameObject m_PlaceWeaponTop;

    [SerializeField]
    GameObject m_PlaceWeaponCreate;

    [SerializeField]
    GameObject m_PlaceWeaponSell;

    [SerializeField]
    GameObject m_OverAll;

    [SerializeField]
    List<CharacterInfo> m_InnCharacterInfos = new List<CharacterInfo>();

    GameObject m_InnBG;

    /// <summary>
    /// Taken from the loaded room prefab in Awake as the first camera found under it.
    /// m_InnPlayerCamera is the last one.
    /// </summary>
    Camera m_InnBGCamera;

    [SerializeField]
    public UISprite m_InnSpriteBG;
    /// <summary>
    /// The peak alpha the dimming sprite reaches at full blur in the card-edit and weapon-edit
    /// states.
    /// </summary>
    public float m_InnSpriteBGAlpha = 0.5f;

    Camera m_InnPlayerCamera;

    Animation m_InnBGAnimation;

    /// <summary>
    /// Set by the InnTop refresh from the front unit. m_InnCurrentUnit resolves it.
    /// </summary>
    string m_InnCurrentUnitUeId;

    [SerializeField]
    GameObject m_InnUnitBarParent;

    [SerializeField]
    List<UIButton> m_InnButtonChangeDecks;

    [SerializeField]
    UILabel m_InnLabelLeaderSkillName;

    [SerializeField]
    UILabel m_InnLabelLeaderSkillDescription;

    [SerializeField]
    UIButton m_InnButtonWeapon;

    [SerializeField]
    UIButton m_InnButtonDeckEdit;

    UI_UnitBar m_InnUnitBar;

    UI_UnitEditList m_InnUnitEditList;

    UI_UnitSellList m_InnUnitSellList;

    UI_WeaponEditList m_InnWeaponEditList;

    UI_UnitEnhanceTree m_UnitEnhanceTree;

    // Weapon
    private UI_WeaponShop m_WeaponShop = null;

    /// <summary>
    /// The enhance, evolution and sell lists are separate instances of one prefab. Awake gives each
    /// its own mode and panel.
    /// </summary>
    UI_WeaponEditList m_WeaponEnhanceList = null;
    /// <summary>
    /// Next-level compose data keyed by uwId. It is shared across enhance-state instances and
    /// cleared for a weapon once that weapon is composed.
    /// </summary>
    Dictionary<string, DeckGetCompoWeaponDataModel.Param> m_CacheLeveledUpData = new Dictionary<string, DeckGetCompoWeaponDataModel.Param>();

    UI_WeaponEditList m_WeaponEvolutionList = null;

    UI_WeaponEditList m_WeaponSellList = null;

    /// <summary>
    /// Set by the enhance or evolution state just before it switches to an exec state, which runs
    /// it on Open.
    /// </summary>
    System.Action m_WeaponCreateExecAction = null;

    [SerializeField]
    UIButton m_WeaponButtonEnhance;

    [SerializeField]
    UIButton m_WeaponButtonEvolve;

    [SerializeField]
    UIButton m_WeaponButtonSell;

    /// <summary>
    /// Walking speed used when WalkCharacter is called with a time of 0.
    /// </summary>
    public float m_TestCharacterWalkSpeed = 20.0f;

    /// <summary>
    /// The ueIds passed to the last LoadAsyncCharacter, in order. The refreshes compare them with
    /// the current hand to decide whether to reload.
    /// </summary>
    List<string> m_LastHandUnitUeIds = new List<string>();

    UnitModel.Param m_InnCurrentUnit
    {
        get
        {
            // Only hand units are searched. It is null when the stored ueId is not in the hand.
            var unitParams =  Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits.Where(u => u.ueId == this.m_InnCurrentUnitUeId);
            return unitParams.FirstOrDefault();
        }
    }

    private void Awake()
    {
        // Set first, since every state created later copies this owner.
        m_StateContext.owner = this;

        // The room prefab loads asynchronously. Open uses m_InnBG and m_InnBGCamera, so this load
        // has to finish before Open is called.
        Singleton<ResourceManager>.I.LoadAsyncRequest("OutGame/MyRoom/myroom.prefab", this, asset =>
            {
                this.m_InnBG = Object.Instantiate(asset.asset) as GameObject;
                this.m_InnBGAnimation = this.m_InnBG.GetComponentInChildren<Animation>();

                Transform parent = Singleton<OutGameManager>.I.transform;
                this.m_InnBG.transform.parent = parent;
                this.m_InnBG.transform.localScale = Vector3.one;
                this.m_InnBG.transform.localPosition = Vector3.zero;

                // The first and last cameras found under the room become the background camera and
                // the character camera. A prefab with a single camera would make both the same.
                var cameras = new List<Camera>(this.m_InnBG.GetComponentsInChildren<Camera>());
                this.m_InnBGCamera = cameras.First();
                this.m_InnPlayerCamera = cameras.Last();
                this.m_InnBG.gameObject.SetActive(false);

                // Exactly four slots are created, one for each visible stand spot. m_Index and
                // m_PlacementIndex start equal, and only the placement index changes afterwards.
                for (int i = 0; i < 4; ++i)
                {
                    var info = new UI_Inn.CharacterInfo();
                    info.m_Index = info.m_PlacementIndex = i;

                    GameObject charaBase = new GameObject();
                    charaBase.transform.parent = this.m_InnBG.transform;
                    charaBase.transform.localScale = Vector3.one;
                    charaBase.transform.localPosition = UI_Inn.CharacterInfo.PosTopCharaIn;
                    charaBase.name = "CharacterParent" + i;
                    info.m_CharacterParent = charaBase;

                    this.m_InnCharacterInfos.Add(info);
                }
            });

        Singleton<ResourceManager>.I.LoadAsyncRequest("OutGame/WeaponShop/weaponshop.prefab", this, asset =>
            {
                GameObject obj = Object.Instantiate(asset.asset) as GameObject;
                obj.transform.parent = Singleton<OutGameManager>.I.transform;
                obj.transform.localScale = Vector3.one;
                // The shop is placed 50 units to the right of the room under the same parent and
                // stays hidden until Open.
                obj.transform.localPosition = Vector3.right * 50;

                this.m_WeaponShop = obj.GetComponent<UI_WeaponShop>();
                this.m_WeaponShop.gameObject.SetActive(false);
            });

        // The lists are made synchronously from Resources and hidden. Each state turns on its own
        // list.
        GameObject objCardEdit = Object.Instantiate(Resources.Load("UI/Prefabs/UI_UnitEditList")) as GameObject;
        objCardEdit.transform.parent = m_PlaceInnCardEdit.transform;
        objCardEdit.transform.localScale = Vector3.one;
        objCardEdit.transform.localPosition = Vector3.zero;
        m_InnUnitEditList = objCardEdit.GetComponent<UI_UnitEditList>();
        m_InnUnitEditList.gameObject.SetActive(false);

        GameObject objUnitSell = Object.Instantiate(Resources.Load("UI/Prefabs/UI_UnitSellList")) as GameObject;
        objUnitSell.transform.parent = m_PlaceInnCardEdit.transform;
        objUnitSell.transform.localScale = Vector3.one;
        objUnitSell.transform.localPosition = Vector3.zero;
        m_InnUnitSellList = objUnitSell.GetComponent<UI_UnitSellList>();
        m_InnUnitSellList.gameObject.SetActive(false);

        GameObject objUnitBar = Object.Instantiate(Resources.Load("UI/Prefabs/UI_UnitBar")) as GameObject;
        objUnitBar.transform.parent = m_InnUnitBarParent.transform;
        objUnitBar.transform.localScale = Vector3.one;
        objUnitBar.transform.localPosition = Vector3.zero;
        m_InnUnitBar = objUnitBar.GetComponent<UI_UnitBar>();

        GameObject objWeaponEdit = Object.Instantiate(Resources.Load("UI/Prefabs/UI_WeaponEditListEq")) as GameObject;
        objWeaponEdit.transform.parent = m_PlaceInnWeaponEdit.transform;
        objWeaponEdit.transform.localScale = Vector3.one;
        objWeaponEdit.transform.localPosition = Vector3.zero;
        m_InnWeaponEditList = objWeaponEdit.GetComponent<UI_WeaponEditList>();
        m_InnWeaponEditList.mMode = UI_WeaponEditList.MODE.EQUIPMENT;
        m_InnWeaponEditList.gameObject.SetActive(false);

        // weapon
        GameObject objWeaponEnhance = Object.Instantiate(Resources.Load("UI/Prefabs/UI_WeaponEditList")) as GameObject;
        // Enhancement and evolution lists both sit under m_PlaceWeaponCreate. Their states turn on
        // only the list they use.
        objWeaponEnhance.transform.parent = m_PlaceWeaponCreate.transform;
        objWeaponEnhance.transform.localScale = Vector3.one;
        objWeaponEnhance.transform.localPosition = Vector3.zero;
        m_WeaponEnhanceList = objWeaponEnhance.GetComponent<UI_WeaponEditList>();
        m_WeaponEnhanceList.mMode = UI_WeaponEditList.MODE.ENHANCE;
        m_WeaponEnhanceList.gameObject.SetActive(false);
        this.m_CacheLeveledUpData = new Dictionary<string, DeckGetCompoWeaponDataModel.Param>();

        GameObject objWeaponEvolutionList = Object.Instantiate(Resources.Load("UI/Prefabs/UI_WeaponEditList")) as GameObject;
        objWeaponEvolutionList.transform.parent = m_PlaceWeaponCreate.transform;
        objWeaponEvolutionList.transform.localScale = Vector3.one;
        objWeaponEvolutionList.transform.localPosition = Vector3.zero;
        m_WeaponEvolutionList = objWeaponEvolutionList.GetComponent<UI_WeaponEditList>();
        m_WeaponEvolutionList.mMode = UI_WeaponEditList.MODE.EVOL;
        m_WeaponEvolutionList.gameObject.SetActive(false);

        GameObject objWeaponSell = Object.Instantiate(Resources.Load("UI/Prefabs/UI_WeaponEditList")) as GameObject;
        objWeaponSell.transform.parent = m_PlaceWeaponSell.transform;
        objWeaponSell.transform.localScale = Vector3.one;
        objWeaponSell.transform.localPosition = Vector3.zero;
        m_WeaponSellList = objWeaponSell.GetComponent<UI_WeaponEditList>();
        m_WeaponSellList.mMode = UI_WeaponEditList.MODE.SELL;
        m_WeaponSellList.gameObject.SetActive(false);

        // Starts with the dimming sprite transparent and both screens hidden. Open and the states
        // decide what appears.
        this.m_InnSpriteBG.alpha = 0;
        this.m_PlaceInn.SetActive(false);
        this.m_PlaceWeapon.SetActive(false);
    }

    /// <summary>
    /// Starts a visit. It clears any stale state, shows the room and shop roots and makes the room
    /// camera the 3D root. It returns the slot parents to their start point and loads the hand
    /// characters. Only when they are ready are the menus and music started and InnEnter entered,
    /// and onComplete reports true.
    /// </summary>
    public override void Open(System.Action<bool> onComplete)
    {
        this.m_StateContext.State = null;

        gameObject.SetActive(true);
        m_PlaceInn.SetActive(true);

        this.m_InnBG.gameObject.SetActive(true);
        this.m_WeaponShop.gameObject.SetActive(true);

        if (Singleton<CameraManager>.IsValid())
        {
            Singleton<CameraManager>.I.root3D = this.m_InnBGCamera;
        }

        // Every parent restarts at PosTopCharaIn, so the InnTop entry walks start from the same
        // place on each visit.
        foreach (var charaInfo in this.m_InnCharacterInfos)
        {
            charaInfo.m_CharacterParent.transform.localPosition = UI_Inn.CharacterInfo.PosTopCharaIn;
        }

        var handUnits = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits;

        this.LoadAsyncCharacter(handUnits, () =>
            {
                Singleton<CameraManager>.I.CameraDist = Singleton<CameraManager>.I.outlineMaxDistance;
                Singleton<OutGameManager>.I.Menu.OpenTopMenu();
                Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
                Singleton<SoundManager>.I.Play(SoundManager.BGM.Menu, true);

                this.m_StateContext.ChangeState(UI_Inn.State.InnEnter);

                if (onComplete != null)
                {
                    onComplete(true);
                }
            });

        // The light direction is set right away, before the characters finish loading.
        this.SetupLight();
    }

    void SetupLight()
    {
        // Re-applied when the enhance tree closes.
        Singleton<GraphicsManager>.I.lightDirection = new Vector4(-0.15f, 0.2f, 1.0f, 0);
    }

    /// <summary>
    /// Ends a visit. It switches to None, hides the roots, destroys the enhance tree and destroys
    /// every room character.
    /// </summary>
    public override void Close()
    {
        Singleton<OutGameManager>.I.Menu.ScreenInTopMenu();
        Singleton<OutGameManager>.I.Menu.ScreenInBottomMenu();

        // The close coroutines only yield for targets other than None, so with None they complete
        // inside this call. That matters because the next line deactivates the object, and
        // deactivating it stops any coroutine still running on it.
        this.m_StateContext.ChangeState(UI_Inn.State.None);
        gameObject.SetActive(false);

        m_PlaceInn.SetActive(false);
        this.m_InnBG.gameObject.SetActive(false);
        this.m_WeaponShop.gameObject.SetActive(false);

        if (this.m_UnitEnhanceTree != null)
        {
            Object.Destroy(this.m_UnitEnhanceTree.gameObject);
            this.m_UnitEnhanceTree = null;
        }

        foreach (var characterInfo in this.m_InnCharacterInfos)
        {
            if (characterInfo.m_Character != null)
            {
                Object.Destroy(characterInfo.m_Character.gameObject);
            }
        }
    }

    /// <summary>
    /// The first switch handles screen-level buttons by name. The button is then always forwarded
    /// to m_StateContext.State. After a ChangeState, that is the new state if the old Close
    /// finished synchronously, or still the old state if its Close is animating.
    /// </summary>
    void OnButton(GameObject buttonObj)
    {
        switch (buttonObj.name)
        {
            // Goes straight to the Area scene through SceneManager, without passing through
            // InnExit.
            case "Button Top Back":
                SceneManager.ChangeOutGame(OutGameManager.Scene.Area);
                break;
            case "Button (btn_town_buki)":
                this.m_StateContext.ChangeState(State.WeaponEnter);
                break;
            case "Button (CardEdit) Inn":
                // The overlay goes on before these transitions, and the states that follow turn it
                // off once they are set up.
                this.SetOverAll(true);
                this.m_StateContext.ChangeState(UI_Inn.State.InnCardEdit);
                break;
            case "Button (btn_back) Inn":
                this.SetOverAll(true);
                this.m_StateContext.ChangeState(UI_Inn.State.InnExit);
                break;
            case "Button (Sell) Inn":
                this.SetOverAll(true);
                this.m_StateContext.ChangeState(UI_Inn.State.InnUnitSell);
                break;

            // weapon
            case "Button (btn_back) WeaponEnhance":
            this.m_StateContext.ChangeState(State.WeaponTop);
                break;

            case "Button (Enhance) WeaponTop":
            this.m_StateContext.ChangeState(State.WeaponEnhance);
                break;

            case "Button (Evolution) WeaponTop":
            this.m_StateContext.ChangeState(State.WeaponEvolution);
                break;

            case "Button (Sell) WeaponTop":
                // Selling can be locked by the tutorial. In that case a locked-menu message is
                // shown and the state stays as it is.
                if (Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableSellWeapon())
                {
                    this.m_StateContext.ChangeState(State.WeaponSell);
                }
                else
                {
                    string message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.MENU_WARN_LOCKED);
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, message, null);
                }
                break;

            case "Button (btn_back) WeaponTop":
            this.m_StateContext.ChangeState(State.WeaponExit);
                break;
        }

        this.m_StateContext.State.OnButton(buttonObj);
    }

    /// <summary>
    /// Press, release and drag-out are only forwarded to the current state. Among the states shown
    /// here, only InnTop handles release.
    /// </summary>
    void OnButtonPress(GameObject buttonObj)
    {
        this.m_StateContext.State.OnButtonPress(buttonObj);
    }

    void OnButtonRelease(GameObject buttonObj)
    {
        this.m_StateContext.State.OnButtonRelease(buttonObj);
    }

    void OnButtonDragOut(GameObject buttonObj)
    {
        this.m_StateContext.State.OnButtonDragOut(buttonObj);
    }

    /// <summary>
    /// Opens the equipment list for one unit. The choices are stock weapons of the card's weapon
    /// type, with the first default weapon of that type inserted at the front. On close, it sends
    /// an equipment update when a different weapon was chosen. It then reloads this unit's weapon
    /// model and, if another unit lost the weapon, gives that unit the default model.
    /// </summary>
    void ShowWeaponEdit(UnitModel.Param unit, System.Action onClose = null)
    {
        var editUnit = unit;
        var editList = this.m_InnWeaponEditList;
        editList.gameObject.SetActive(true);

        var weaponsEnum = Singleton<GlobalDataManager>.I.m_Player.stockWeapons.Where(w => w.WeaponType == editUnit.Card.WeaponType);

        var possessionWeapons = weaponsEnum.ToList();

        var defaultWeapons = Singleton<GlobalDataManager>.I.m_Environment.defaultWeapons.weapons.Where(w => w.WeaponType == editUnit.Card.WeaponType);
        var defaultWeapon = defaultWeapons.FirstOrDefault();
        if (defaultWeapon != null)
        {
            possessionWeapons.Insert(0, defaultWeapon);
        }

        // Units with a uwId other than "0" from all decks, passed so the list can relate weapons
        // to the units that hold them.
        List<UnitModel.Param> equipments = new List<UnitModel.Param>();
        Singleton<GlobalDataManager>.I.m_Player.decks.ForEach(deck =>
            {
                var eqList = deck.units.Where(u => u.uwId != "0");
                equipments.AddRange(eqList);
            });

        editList.Open(possessionWeapons, equipments, editUnit);

        // The previous scene-change hook is saved and put back when the list closes normally. This
        // keeps the hook of an enclosing screen, such as deck edit, working afterwards.
        var prevOnChangeScene = Singleton<OutGameManager>.I.m_OnChangeScene;
        // On an outside scene change, the close is rebound to only send the equipment update,
        // skipping the model reload, before continuing. The list is then cancelled to trigger that
        // close.
        Singleton<OutGameManager>.I.m_OnChangeScene = oncomplete =>
            {
                editList.m_OnClose = (weapon) =>
                    {
                        var SnatchedPossession = weapon != null && weapon.uwId != editUnit.Weapon.uwId;
                        if (SnatchedPossession)
                        {
                            var sendparam = new DeckUpdateEquipmentSendParam();
                            sendparam.ueid = editUnit.ueId;
                            sendparam.uwid = weapon.uwId;

                            this.RequestWeaponUpdate(sendparam, () =>
                                {
                                    oncomplete();
                                }, () =>
                                {
                                    oncomplete();
                                });
                        }
                        else
                        {
                            oncomplete();
                        }
                    };

                editList.OnCancelEvent();
            };

        editList.m_OnClose = (weapon) =>
            {
                Singleton<OutGameManager>.I.m_OnChangeScene = prevOnChangeScene;

                // Only a non-null weapon with a uwId different from the unit's current one counts
                // as a change. Picking the weapon already equipped just closes.
                var SnatchedPossession = weapon != null && weapon.uwId != editUnit.Weapon.uwId;
                if (SnatchedPossession)
                {
                    var sendparam = new DeckUpdateEquipmentSendParam();
                    sendparam.ueid = editUnit.ueId;
                    sendparam.uwid = weapon.uwId;

                    // Taken before the request is sent: the unit that held the chosen weapon, if
                    // any.
                    var SnatchedUnit = editList.GetSnatchedUnit();

                    this.RequestWeaponUpdate(sendparam, () =>
                        {
                            // Example: A equips W, which B held. A's model gets W, then B's model
                            // gets the default weapon of W's type. Without a previous holder,
                            // onClose runs right after A's reload.
                            this.LoadCharacterWeapon(editUnit, weapon, () =>
                                {
                                    if (SnatchedUnit == null)
                                    {
                                        if (onClose != null)
                                        {
                                            onClose();
                                        }
                                    }
                                    else
                                    {
                                        WeaponModel.Param defaultWeapon = WeaponModel.GetDefaultWeapon(weapon.WeaponType);
                                        this.LoadCharacterWeapon(SnatchedUnit, defaultWeapon, onClose);
                                    }
                                });
                        }, onClose);
                }
                else
                {
                    if (onClose != null)
                    {
                        onClose();
                    }
                }
            };
    }

    /// <summary>
    /// Finds the slot whose unit's weapon has the same uwId. If none matches, it just calls the
    /// callback.
    /// </summary>
    void LoadCharacterWeapon(WeaponModel.Param weapon, System.Action onClose = null)
    {
        var info = this.m_InnCharacterInfos.Where(i => i.m_Unit != null && i.m_Unit.Weapon.uwId == weapon.uwId).FirstOrDefault();
        if (info == null)
        {
            if (onClose != null)
            {
                onClose();
            }
            return;
        }
        this.LoadCharacterWeapon(info.m_Unit, weapon, onClose);
    }

    /// <summary>
    /// Reloads one slot's weapon model. The slot must hold a spawned character, since it is used
    /// without a check. A missing slot just calls the callback.
    /// </summary>
    void LoadCharacterWeapon(UnitModel.Param editUnit, WeaponModel.Param weapon, System.Action onClose = null)
    {
        var info = this.m_InnCharacterInfos.Where(i => i.m_UeId == editUnit.ueId).FirstOrDefault();
        if (info == null)
        {
            if (onClose != null)
            {
                onClose();
            }
            return;
        }

        var modelPathList = new List<string>();
        modelPathList.Add(WeaponModel.GetModelPath(weapon.weaponId));
        // The weapon's model path is unloaded before loading, so the load below fetches it again.
        Singleton<ResourceManager>.I.Unload(modelPathList, this);

        this.StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(modelPathList, this, assets =>
            {
                // A load error offers a retry of this whole method or leaves for the Fatal scene.
                // The callback waits until a load succeeds.
                if (assets.Error != App.Network.Error.None)
                {
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, assets.Error, sel =>
                    {
                        if (sel == Dialog.Result.Yes)
                        {
                            this.LoadCharacterWeapon(editUnit, weapon, onClose);
                        }
                        else
                        {
                            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                        }
                    });
                    return;
                }

                // The old weapon object is cleaned up before the new one is set up on the
                // character.
                info.m_Character.CleanupWeapon();
                info.m_Character.SetupWeapon(weapon);

                if (onClose != null)
                {
                    onClose();
                }
            }));
    }

    /// <summary>
    /// Sends an equipment change. On success the decks are replaced with the server's and rebuilt.
    /// The two "no set" errors end in an OK dialog and onFailed. Other errors offer a retry with
    /// the same callbacks or go to Fatal.
    /// </summary>
    void RequestWeaponUpdate(DeckUpdateEquipmentSendParam sendParam, System.Action onComplete, System.Action onFailed)
    {
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

        Singleton<NetworkManager>.I.Request<DeckUpdateEquipmentSendParam, DeckUpdateEquipmentModel>(DeckUpdateEquipmentModel.URL, sendParam, ret =>
        {
            switch (ret.Error)
            {
                case App.Network.Error.None:
                    Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                    Singleton<GlobalDataManager>.I.m_Player.decks = ret.result.decks;
                    Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();

                    if (onComplete != null)
                    {
                        onComplete();
                    }
                    break;
                case App.Network.Error.ERR_DECK_NO_SET_CARD:
                case App.Network.Error.ERR_DECK_NO_SET_WEAPON:
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, s =>
                    {
                        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                        onFailed();
                    });
                    break;

                default:
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, s =>
                    {
                        if (s == Dialog.Result.Yes)
                        {
                            this.RequestWeaponUpdate(sendParam, onComplete, onFailed);
                        }
                        else
                        {
                            Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                        }
                    });
                    break;
            }
        });
    }

    void ShowEnhanceTree(UnitModel.Param unit, System.Action onClose = null)
    {
        this.StartCoroutine(this.ShowEnhanceTree_Impl(unit, onClose));
    }

    /// <summary>
    /// Loads the unit's assets, spawns a separate character carrying its weapon at this object's
    /// origin and opens the tree. The wrapped close destroys that character before calling onClose,
    /// which is called without a null check, so callers must pass one.
    /// </summary>
    IEnumerator ShowEnhanceTree_Impl(UnitModel.Param unit, System.Action onClose = null)
    {
        yield return this.StartCoroutine(Singleton<CharacterManager>.I.LoadUnit(unit));

        Player chara = Singleton<CharacterManager>.I.PopWeaponEquipPlayer(unit.Card, unit.Weapon);
        chara.gameObject.transform.parent = this.transform;
        chara.gameObject.transform.localScale = Vector3.one;
        chara.gameObject.transform.localPosition = Vector3.zero;
        chara.gameObject.transform.localRotation = Quaternion.identity;

        System.Action close = () =>
        {
            Destroy(chara.gameObject);

            onClose();
        };

        this.ShowEnhanceTree(chara, unit, close);
    }

    /// <summary>
    /// Only one tree exists at a time. It is created at zero scale, 1500 units below the origin,
    /// with both menus hidden. On close it restores the menus and light, copies the unit's card
    /// level into the unit bar label and destroys itself.
    /// </summary>
    void ShowEnhanceTree(Player chara, UnitModel.Param unit, System.Action onClose = null)
    {
        if (this.m_UnitEnhanceTree != null)
        {
            Object.Destroy(this.m_UnitEnhanceTree.gameObject);
            this.m_UnitEnhanceTree = null;
        }

        GameObject objUnitEnhanceTree = Object.Instantiate(Resources.Load("UI/Prefabs/SoulBoard/UI_UnitEnhanceTree")) as GameObject;
        objUnitEnhanceTree.transform.parent = this.transform;
        objUnitEnhanceTree.transform.localScale = Vector3.zero;
        objUnitEnhanceTree.transform.localPosition = new Vector3(0.0f, -1500.0f, 0.0f);

        this.m_UnitEnhanceTree = objUnitEnhanceTree.GetComponent<UI_UnitEnhanceTree>();

        Singleton<OutGameManager>.I.Menu.CloseTopMenu();
        Singleton<OutGameManager>.I.Menu.CloseBottomMenu();

        this.m_UnitEnhanceTree.m_OnClose = () =>
        {
            Singleton<OutGameManager>.I.Menu.OpenTopMenu();
            Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
            this.SetupLight();
            this.m_InnUnitBar.LvLabel.text = this.m_UnitEnhanceTree.m_Unit.Card.level.ToString();

            // The field still points at the destroyed tree. Unity's == treats a destroyed object
            // as null, so the next call and UI_Inn.Close skip it.
            Object.Destroy(this.m_UnitEnhanceTree.gameObject);

            if (onClose != null)
            {
                onClose();
            }
        };
        this.m_UnitEnhanceTree.Open(chara, unit);
    }

    void ShowWeaponEnhanceDetaill()
    {
    }

    /// <summary>
    /// Tweens the slot's parent to pos, under the iTween name "walk", which OnButtonRelease checks.
    /// A time of 0 moves at m_TestCharacterWalkSpeed. Any other time is a fixed duration. The
    /// character plays its run motion, faces its direction of travel, then faces forward, plays its
    /// placement-specific idle and snaps exactly onto pos.
    /// </summary>
    void WalkCharacter(CharacterInfo info, Vector3 pos, float time = 0.0f)
    {
        if (info == null) { return; }

        GameObject characterParent = info.m_CharacterParent;
        // The previous frame's position, kept per call, so the direction comes from each frame's
        // step.
        Vector3 oldPosition = characterParent.transform.localPosition;

        System.Action onStart = () =>
        {
            if (info.m_Character != null)
            {
                Motion.CrossFadeRun(info.m_Character.animation, info.m_Character.unit.Card.motionType, info.m_Character.EquipWeapon.type, ref info.m_Character.currentAnimationName);
            }
        };

        System.Action onUpdate = () =>
        {
            Vector3 dir = characterParent.transform.localPosition - oldPosition;
            // Frames with no movement keep the old facing, since a zero step has no direction.
            if (dir.sqrMagnitude <= 0.0f) { return; }

            // Turns the movement direction into a facing. Moving along +x gives atan2(0,1) = 0°,
            // so the target is -90° about Vector3.down. That equals +90° about up and turns the
            // forward axis +z onto +x. Moving along +z gives 90° minus 90° = 0°, which faces
            // straight ahead.
            float angle = Mathf.Atan2(dir.z, dir.x) * Mathf.Rad2Deg;
            const float offsetAngle = 90.0f;
            float targetAngle = angle - offsetAngle;

            if (info.m_Character != null)
            {
                info.m_Character.TargetRotate = Quaternion.AngleAxis(targetAngle, Vector3.down);
            }

            oldPosition = characterParent.transform.localPosition;
        };

        System.Action onComplete = () =>
        {
            int idleAngle = 0;

            if (info.m_Character != null)
            {
                info.m_Character.TargetRotate = Quaternion.AngleAxis(idleAngle, Vector3.down);

                // The idle motion depends on the placement index, so it is chosen at arrival,
                // after any index change.
                Motion.CrossFadeIdleForInn(info.m_PlacementIndex, info.m_Character.animation, info.m_Character.unit.Card.motionType, info.m_Character.EquipWeapon.type, ref info.m_Character.currentAnimationName);
            }

            characterParent.transform.localPosition = pos;
        };

        if (time == 0.0f)
        {
            iTween.MoveTo(characterParent.gameObject, iTween.Hash(
                "name", "walk",
                "position", pos,
                "speed", this.m_TestCharacterWalkSpeed,
                "islocal", true,
                "movetopath", false,
                "easetype", iTween.EaseType.linear,
                "onstart", onStart,
                "onupdate", onUpdate,
                "oncomplete", onComplete));
        }
        else
        {
            iTween.MoveTo(characterParent.gameObject, iTween.Hash(
                "name", "walk",
                "position", pos,
                "time", time,
                "islocal", true,
                "movetopath", false,
                "easetype", iTween.EaseType.linear,
                "onstart", onStart,
                "onupdate", onUpdate,
                "oncomplete", onComplete));
        }
    }

    /// <summary>
    /// Looks for an iTween component named "walk" on the given Player's own object.
    /// </summary>
    bool IsWalkingCharacter(Player player)
    {
        var iTweens = new List<iTween>(player.gameObject.GetComponents<iTween>());
        foreach (var tween in iTweens)
        {
            if (tween._name == "walk")
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Multiplies the front character's target rotation by the given angle about the down axis, so
    /// the turn adds to its current facing.
    /// </summary>
    void CharacterRotate(float angle)
    {
        var info = this.GetCharacterInfoByPlacementIndex(0);
        if (info == null || info.m_Character == null) { return; }

        Quaternion rot = Quaternion.AngleAxis(angle, Vector3.down);
        info.m_Character.TargetRotate *= rot;
    }

    void CharacterEmotion(int placementIndex)
    {
        var info = this.GetCharacterInfoByPlacementIndex(placementIndex);
        if (info == null) { return; }

        if (info.m_Character == null) { return; }
        // Only an idle front character reacts, so a reaction never interrupts another motion.
        if (!(info.m_Character.StateContext.CurrentState is CharacterStateIdle)) { return; }

        // 喜怒哀楽でランダムでボイス再生
        Singleton<SoundManager>.I.PlayVoice(info.m_Character.unit.Card.cardId, (SoundManager.VoiceType)((UnityEngine.Random.Range(0, 100) < 50) ? SoundManager.VoiceType.etc5 : SoundManager.VoiceType.etc6));
        // Range(0,100) yields 0 to 99. Values 0 to 49 pick etc5 and 50 to 99 pick etc6. The swing
        // motion plays after the voice starts.
        info.m_Character.PlayMotionSwing();
    }

    void PlayAnimation(Animation anim, string index, System.Action onComplete)
    {
        this.StartCoroutine(PlayAnimation_Impl(anim, index, onComplete));
    }

    /// <summary>
    /// Plays the named clip and checks once per frame until it stops or the Animation is destroyed,
    /// then calls onComplete.
    /// </summary>
    IEnumerator PlayAnimation_Impl(Animation anim, string index, System.Action onComplete)
    {
        anim.Play(index);

        while (anim != null && anim.isPlaying)
        {
            yield return new WaitForEndOfFrame();
        }

        onComplete();
    }

    /// <summary>
    /// Returns the first slot at that placement index, or null when none is there.
    /// </summary>
    CharacterInfo GetCharacterInfoByPlacementIndex(int placementIndex)
    {
        int index = GetCharacterInfoIndexByPlacementIndex(placementIndex);
        if (index < 0) { return null; }
        return this.m_InnCharacterInfos[index];
    }

    int GetCharacterInfoIndexByPlacementIndex(int placementIndex)
    {
        foreach (var match in this.m_InnCharacterInfos.Select((v, i) => new { v, i }))
        {
            if (match.v.m_PlacementIndex == placementIndex)
            {
                return match.i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Matches slots to units by list position, so slot i gets units[i] whatever its placement
    /// index. A slot whose unit or model path changed loses its character. Slots beyond the unit
    /// count are emptied. For example, with four slots and two hand units, slots 2 and 3 are
    /// cleared. Missing characters are then spawned by the coroutine.
    /// </summary>
    public void LoadAsyncCharacter(List<UnitModel.Param> units, System.Action onComplete = null)
    {
        // The ids are recorded now, before loading finishes, so a refresh made during the load
        // does not request the same reload again.
        this.m_LastHandUnitUeIds.Clear();
        foreach (var u in units)
        {
            this.m_LastHandUnitUeIds.Add(u.ueId);
        }

        for (int i = 0; i < this.m_InnCharacterInfos.Count; ++i)
        {
            var info = this.m_InnCharacterInfos[i];

            if (i < units.Count)
            {
                var unit = units[i];
                var path = unit.Card.GetModelPath();

                // A slot keeping the same unit and model keeps its existing character and does not
                // respawn.
                if (info.m_UeId != unit.ueId || info.m_ModelPath != path)
                {
                    if (info.m_Character != null)
                    {
                        Destroy(info.m_Character.gameObject);
                        info.m_Character = null;
                    }

                    info.m_UeId = unit.ueId;
                    info.m_ModelPath = path;
                }
            }
            else
            {
                if (info.m_Character != null)
                {
                    Destroy(info.m_Character.gameObject);
                    info.m_Character = null;
                }

                info.m_UeId = string.Empty;
                info.m_ModelPath = string.Empty;
            }
        }

        // Placement indices are left untouched, so a slot keeps its stand spot while its unit
        // changes.
        this.StartCoroutine(LoadAsyncCharacter_Impl(units, onComplete));
    }

    IEnumerator LoadAsyncCharacter_Impl(List<UnitModel.Param> units, System.Action onComplete)
    {
        // Waits for CharacterManager.LoadAsyncHandUnits before spawning.
        yield return this.StartCoroutine(Singleton<CharacterManager>.I.LoadAsyncHandUnits());

        for (int i = 0; i < this.m_InnCharacterInfos.Count; ++i)
        {
            var info = this.m_InnCharacterInfos[i];

            var unit = info.m_Unit;
            // Only slots with a unit in the current deck and no character spawn one. Slots kept
            // from before are left as they are.
            if (info.m_Character == null && unit != null)
            {
                var player = Singleton<CharacterManager>.I.PopOutGameCharacter(unit, Vector3.zero, Quaternion.identity, LayerMask.NameToLayer("Player"));
                info.m_Character = player;
                player.transform.parent = info.m_CharacterParent.transform;
                player.transform.localPosition = Vector3.zero;
                player.transform.localRotation = Quaternion.identity;
                // The character is scaled by 6, so the capsule below is also 6 times larger in
                // room space than its local numbers.
                player.transform.localScale = new Vector3(6, 6, 6);

                // A trigger capsule one unit tall with radius 0.2, centred half a unit up in local
                // space, is added to each spawned character.
                CapsuleCollider cc = player.gameObject.AddComponent<CapsuleCollider>();
                cc.isTrigger = true;
                cc.height = 1.0f;
                cc.radius = 0.2f;
                cc.center = new Vector3(0, 0.5f, 0);

                // The idle for the slot's placement starts only if the character's current
                // animation is not already playing.
                if (!Motion.IsPlaying(player.animation, player.currentAnimationName))
                {
                    Motion.PlayIdleForInn(info.m_PlacementIndex, player.animation, player.unit.Card.motionType, player.EquipWeapon.type, ref player.currentAnimationName);
                }
            }
        }

        // onComplete is held back three frames after spawning.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        yield return new WaitForEndOfFrame();
        if (onComplete != null)
        {
            onComplete();
        }
    }

    // 背景全体を表示・非表示する
    public void SetOverAll(bool isActiveOverAll)
    {
        // The card-edit and weapon-edit states keep the overlay on during their blur transitions
        // and turn it off once settled. OnButton turns it on before card edit, exit and unit sell.
        this.m_OverAll.gameObject.SetActive(isActiveOverAll);
    }
}
