/*
 * Highlights one button of a menu for controller navigation. Awake records each button's default
 * colour, and OnEnable either highlights StartingSelection or clears the highlight when no
 * controller is available. Update then reads navigation and confirm input while the controller is
 * active. ChangeSelection is the only method that changes colours: it paints the button at
 * SelectedID with the highlight colour and every other button with its default, and it sets
 * IsSetup. IsSetup tells Update whether the highlight still has to be placed, and it is cleared
 * whenever the highlight is removed.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScreenOptionHighlightHandler : MonoBehaviour {

        private int SelectedID;
        private bool IsSetup;
        public int StartingSelection = 0;
        public bool IsPopupMessage = false;
        public ScreenManager.ScreenType ScreenType;

        public List<ScreenButtons> Buttons = new List<ScreenButtons>();

        void Awake(){

            for(int i = 0; i < Buttons.Count; i++){
                if(Buttons[i].ButtonSprite != null){
                    // A button uses either a sprite or a texture; the sprite wins when both are
                    // set, which matches the order ChangeSelection checks them in.
                    Buttons[i].DefaultColor = Buttons[i].ButtonSprite.color;
                }else if(Buttons[i].IASTexture != null){
                    Buttons[i].DefaultColor = Buttons[i].IASTexture.color;
                }
            }
        }

        void OnEnable(){
            IsSetup = false;
            SelectedID = StartingSelection;
            if(InputManager.Instance.IsControllerAvailable){
                ChangeSelection();
            }else{
                // -1 matches no button, so ChangeSelection paints every button in its default
                // colour. IsSetup is cleared afterwards because ChangeSelection sets it.
                SelectedID = -1;
                ChangeSelection();
                IsSetup = false;
            }
            
        }

	    void Update () {
            // Normal screens react only when no popup is shown and their screen is topmost; a
            // popup handler reacts only while the popup is shown.
            if(!IsPopupMessage){
                if(MessagePopupManager.Instance.Container.activeSelf){
                    return;
                }else if(!ScreenManager.Instance.IsScreenTopmost(ScreenType)){
                    return;
                }
            }else{
                if(!MessagePopupManager.Instance.Container.activeSelf){
                    return;
                }
            }

            if(InputManager.Instance.IsControllerActive){
                if(!IsSetup){
                    SelectedID = StartingSelection;
                    ChangeSelection();
                    // No button could take the highlight, so there is none to read input for.
                    if(SelectedID < 0){
                        return;
                    }
                }

                if(Buttons[SelectedID].IsTurnSensitivity){
                    float Horizontal = InputManager.Instance.GetHorizontalTurn(InputManager.MovementType.Both);
                    // On a turn-sensitivity button, horizontal input moves the sensitivity bar and
                    // skips navigation and confirm for that frame.
                    if(!Mathf.Approximately(Horizontal, 0)){
                        SensitivityBarHandler.Instance.ForceChangeProgressBar(Horizontal);
                        return;
                    }
                }

                float Nav = InputManager.Instance.GetMenuNavigation();
                bool Confirm = InputManager.Instance.GetMenuConfirm();

                if(Nav > 0){
                    // Navigation wraps: with 3 buttons, moving forward from 2 gives 0 and moving
                    // back from 0 gives 2. The back step passes -1 so that a skipped button is
                    // passed over in the same direction.
                    SelectedID = (SelectedID + 1 > Buttons.Count -1) ? 0 : SelectedID + 1;
                    ChangeSelection();
                }else if(Nav < 0){
                    SelectedID = (SelectedID - 1 < 0) ? Buttons.Count -1 : SelectedID - 1;
                    ChangeSelection(-1);
                }else if(Confirm){
                    // Confirm goes to the button's event handler if it is set, otherwise to its
                    // IAS handler.
                    if(Buttons[SelectedID].ButtonEvent != null){
                        Buttons[SelectedID].ButtonEvent.OnControllerSelect();
                    }else if(Buttons[SelectedID].IASHandler != null){
                        Buttons[SelectedID].IASHandler.OnControllerSelect();
                    }
                }
            }else{

                // When the controller stops being used, the highlight is cleared once. IsSetup
                // false then makes the next controller input restore StartingSelection.
                if(IsSetup){
                    SelectedID = -1;
                    ChangeSelection();
                }

                IsSetup = false;
            }                
        }

        /// <summary>
        /// On Android TV, an image button whose texture has no main texture is skipped to the next
        /// index in the direction of travel. With one button the skip returns the same index, so
        /// the highlight is cleared instead.
        /// </summary>
        public void ChangeSelection(int Step = 1){
            if(SelectedID >= 0 && GameManager.Instance.IsAndroidTVBuild){
                for(int i = 0; i < Buttons.Count; i++){
                    if(i == SelectedID){
                        if(Buttons[i].ButtonSprite != null){
                            break;
                        }else if(Buttons[i].IASTexture != null){
                            if(Buttons[i].IASTexture.mainTexture == null){
                                int InitialSelection = SelectedID;
                                // Wraps the step: with 4 buttons, stepping +1 from 3 gives 0 and
                                // stepping -1 from 0 gives 3. A forward step lands on an index
                                // this loop checks next, so a run of such buttons is passed over.
                                // A backward or wrapping step is not checked again here.
                                SelectedID = (SelectedID + Step > Buttons.Count -1) ? 0 : (SelectedID + Step < 0) ? Buttons.Count -1 : SelectedID + Step;
                                if(SelectedID == InitialSelection){
                                    SelectedID = -1;
                                    // With SelectedID at -1, this call skips the Android TV block
                                    // and just paints every button in its default colour.
                                    ChangeSelection();
                                    IsSetup = false;
                                    return;
                                }
                            }
                        }
                    }
                }
            }
            // An index of -1 matches no button, so every button keeps its default colour.
            for(int i = 0; i < Buttons.Count; i++){
                if(Buttons[i].ButtonSprite != null){
                    Buttons[i].ButtonSprite.color = (i == SelectedID) ? new Color(0.53f, 0.25f, 0, 0.59f) : Buttons[i].DefaultColor;
                }else if(Buttons[i].IASTexture != null){
                    Buttons[i].IASTexture.color = (i == SelectedID) ? new Color(0.89f, 0.6f, 0.24f, 1) : Buttons[i].DefaultColor;
                }
            }
            IsSetup = true;
        }
    }
