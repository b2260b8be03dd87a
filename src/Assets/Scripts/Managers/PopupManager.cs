/*
 * Singleton that owns a fixed set of popup frames, keeps at most one open, and passes its frame
 * buttons on as events. Awake indexes the frames by GameObject name and hides them. ShowPopup
 * closes any current frame, activates the named one, hooks its four buttons, plays a short bounce
 * and shows the requested buttons. Close undoes the hookup, and the OK, Cancel and Close handlers
 * close the frame before raising their events.
 */
using UnityEngine;
using System.Collections.Generic;
using Zenrorel.Core;
using Holoville.HOTween.Core;
using Holoville.HOTween;
using System;
using DG.Core;

namespace DG.UI
{
    public class PopupManager : Singleton<PopupManager>
    {
        //
        // --- PUBLIC VARS ---
        // 
        
        [Flags]
        public enum PopupButton
        {
            /// <summary>
            /// Flags values combine: Close | Ok = 5 shows both buttons.
            /// </summary>
            None 	= 0,
            Close	= 1 << 0,
            Back    = 1 << 1,
            Ok		= 1 << 2,
            Cancel	= 1 << 3
        }
		
		public GameObject backgroundOverlay;
		/// <summary>
		/// Registered by GameObject name; entries without a PopupBehavior are ignored.
		/// </summary>
		public GameObject[] popups;
		
		//
		// --- PRIVATE VARS ---
		//
		
		private Dictionary<string, PopupBehavior> popupsByName;
		
		/// <summary>
		/// Null while no popup is open. EnableButtons checks for this, and setTitle assumes a popup
		/// is open.
		/// </summary>
		private PopupBehavior currentPopup;
		
		public PopupBehavior CurrentPopup{ get { return currentPopup; } }

        /// <summary>
        /// Raised at the start of every ShowPopup that finds its frame, before the previous popup
        /// is closed.
        /// </summary>
        public event EventHandler Open;
        public event EventHandler Back;
        public event EventHandler Closed;
        public event EventHandler OkClicked;
        public event EventHandler CancelClicked;
		
        //
        // --- API ---
        // 
        void Awake()
        {
            // make popup manager persist
            DontDestroyOnLoad(gameObject);
			
			popupsByName = new Dictionary<string, PopupBehavior>();
			currentPopup = null;
			
			// register all popup in game
			for (int i = 0, count = popups.Length; i < count; i++)
			{
				// Dictionary.Add throws on a duplicate key, so the names in popups must be unique.
				RegisterPopup(popups[i].name, popups[i]);
			}
        }
		
		private void RegisterPopup(string popupName, GameObject popupObject)
		{
			PopupBehavior behaviour = popupObject.GetComponent<PopupBehavior>();
			
			if(behaviour)
			{
				behaviour.gameObject.SetActive(false);
				popupsByName.Add(popupName, behaviour);
			}
		}

        /// <summary>
        /// An unknown popupName does nothing and raises no event.
        /// </summary>
        public void ShowPopup(string popupName, PopupButton popupButtons, string title, GameObject content, Color titleColor = default(Color))
        {
			if(popupsByName.ContainsKey(popupName))
			{
                OnOpen();
				
				// Replacing an open popup unhooks and clears it but does not raise Closed.
				ClosePopUp();
				
	            currentPopup = popupsByName[popupName];
	
	            currentPopup.gameObject.SetActive(true);
	
				backgroundOverlay.SetActive(true);
				
	            currentPopup.Init(popupButtons, title, content, titleColor);
	
	            currentPopup.backButton.OnClick += BackButtonClicked;
	            currentPopup.okButton.OnClick += OkButtonClicked;
	            currentPopup.cancelButton.OnClick += CancelButtonClicked;
	            currentPopup.closeButton.OnClick += CloseButtonClicked;

                // While tutorial steps remain, the close button's component is disabled. It is
                // enabled again on the next ShowPopup once the list is empty.
                if (DataManager.Instance.Get<DG.Model.UserModel>().TutorialSteps.Count > 0)
                {
                    currentPopup.closeButton.enabled = false;
                }
                else
                {
                    currentPopup.closeButton.enabled = true;
                }

				BounceUp();
				
				EnableButtons(popupButtons, true);
			}
        }
		
		public void ShowPopup(string popupName, PopupButton popupButtons, string title, GameObject content,string okButtonText, Color titleColor = default(Color))
		{
			if(popupsByName.ContainsKey(popupName))
			{
				ShowPopup(popupName,popupButtons, title, content, titleColor);
		
				// The OK button must have a child at ButtonGraphic/Text with a tk2dTextMesh. The
				// label is set after the base overload has activated the frame.
				currentPopup.okButton.transform.Find("ButtonGraphic/Text").GetComponent<tk2dTextMesh>().text = okButtonText;
				currentPopup.okButton.transform.Find("ButtonGraphic/Text").GetComponent<tk2dTextMesh>().maxChars = okButtonText.Length;
			}
		}
		
		private void BounceUp()
		{
			// Scale is reset to 1 first, so an interrupted bounce does not start from an enlarged
			// size.
			currentPopup.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
			
			// setup tween
			TweenParms parms = new TweenParms();
			parms.Prop("localScale", new Vector3(1.05f, 1.05f, currentPopup.gameObject.transform.localScale.z));
			// Two yoyo loops of 0.1 s each go out to 1.05 and back, ending at scale 1 after 0.2 s.
			parms.Loops(2, LoopType.Yoyo);
			parms.Ease(EaseType.EaseInOutSine);
			HOTween.To(currentPopup.gameObject.transform, 0.1f, parms);
		}
		
		private void BounceDown()
		{
			currentPopup.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
			
			// setup tween
			TweenParms parms = new TweenParms();
			parms.Prop("localScale", new Vector3(1.05f, 1.05f, currentPopup.gameObject.transform.localScale.z));
			parms.Ease(EaseType.EaseInOutSine);
			// A single yoyo loop only reaches 1.05, so the frame ends at that scale.
			parms.Loops(1, LoopType.Yoyo);
			HOTween.To(currentPopup.gameObject.transform, 0.1f, parms);
			
		}
        
        /// <summary>
        /// show  / hide buttons for current popup
        /// </summary>
        /// <param name="popupButtons"></param>
        /// <param name="visible"></param>
        public void EnableButtons(PopupButton popupButtons, bool visible)
        {
            if (currentPopup != null)
            {
                currentPopup.EnableButtons(popupButtons, visible);
            }
        }

        private void OkButtonClicked()
        {
            // Closing first means OkClicked handlers see no current popup and can open a new one
            // without it being closed again.
            ClosePopUp();
            if (OkClicked != null)
            {
                OkClicked(this, EventArgs.Empty);
            }
        }

        private void CancelButtonClicked()
        {
            ClosePopUp();
            if (CancelClicked != null)
            {
                CancelClicked(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Only raises the event; the popup stays open.
        /// </summary>
        public void BackButtonClicked()
        {
            if (Back != null)
            {
                Back(this, EventArgs.Empty);
            }
        }

        private void OnOpen()
        {
            if (Open != null)
            {
                Open(this, EventArgs.Empty);
            }
        }

        public void CloseButtonClicked()
        {
            ClosePopUp();
            if (Closed != null)
            {
                Closed(this, EventArgs.Empty);
            }
        }

        private void ClosePopUp()
        {
            Close();
        }
		
		/// <summary>
		/// Closes without raising Closed; only CloseButtonClicked raises it.
		/// </summary>
		public void Close()
		{
			if(currentPopup != null)
			{
				// close popup
				currentPopup.ClearContent();
				currentPopup.gameObject.SetActive(false);
				
	            currentPopup.backButton.OnClick -= BackButtonClicked;
	            currentPopup.closeButton.OnClick -= CloseButtonClicked;
	            currentPopup.okButton.OnClick -= OkButtonClicked;
	            currentPopup.cancelButton.OnClick -= CancelButtonClicked;
	
	            currentPopup = null;
		
				backgroundOverlay.SetActive(false);
			}
		}
		
	    /// <summary>
	    /// Needs an open popup; with none, currentPopup is null.
	    /// </summary>
	    public void setTitle(string title)
	    {
	        currentPopup.titleTextMesh.text = title;
	    } 
    }
}
