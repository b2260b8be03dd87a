/*
 * Shows system messages from the game model as stacked, colour-coded labels that fade out. Start
 * hides the template label and subscribes to GameModel.SystemMessage. Each message clones the
 * template, colours it green when positive and red otherwise, restacks all labels and schedules a
 * fade after six seconds. The fade's completion destroys the oldest label. messagesList is kept in
 * arrival order, so removing from its front matches the order in which fades finish.
 */
using System.Collections.Generic;
using Holoville.HOTween;
using UnityEngine;
using DG.Utils;
using DG.Core;
using DG.Model;

namespace DG.UI
{
	class SystemMessageBehaviour : DGBehaviour
	{
		public tk2dTextMesh messageLabel;
		public tk2dCameraAnchor anchor;

		private List<tk2dTextMesh> messagesList;

		void Start()
		{
			messageLabel.gameObject.SetActive(false);
			messagesList = new List<tk2dTextMesh>();
			DataManager.Instance.Get<GameModel>().SystemMessage += OnSystemMessage;
		}

		void OnDestroy()
		{
			DataManager.Instance.Get<GameModel>().SystemMessage -= OnSystemMessage;
		}

		void OnSystemMessage(object sender, MessageEventArgs args)
		{
			DisplayMessage(args.Message, args.Type == SystemMessageType.Positive ? Color.green : Color.red);
		}

		public void DisplayMessage(string text, Color c)
		{
			GameObject messageObject = Instantiate(messageLabel.gameObject);
			if (messageObject != null)
			{
				tk2dTextMesh msg = messageObject.GetComponent<tk2dTextMesh>();
				msg.color = c;
				msg.gameObject.SetActive(true);
				msg.text = text;
				msg.transform.parent = transform;
				msg.transform.localPosition = Vector3.zero;

				messagesList.Add(msg);

				int i = 0;
				foreach (tk2dTextMesh otherMessage in messagesList)
				{
					// The new label sits at zero until its own turn, so the stack is laid out from
					// that base: with three labels the oldest (i = 0) goes to y 240, the next to
					// 160 and the new one to 80.
					otherMessage.gameObject.transform.localPosition = new Vector3(msg.gameObject.transform.localPosition.x, msg.gameObject.transform.localPosition.y + 80 * (messagesList.Count - i), -30.0f);
					++i;
				}

				TweenParms parameters = new TweenParms();
				parameters.Prop("color", c);
				parameters.Ease(EaseType.Linear);
				
				HOTween.To(msg, 0.2f, parameters);

				HideAfterDelay(msg, 6.0f);
			}

			// Reapplies the popup layer to the whole subtree so that the new clone is included.
			Utils.Utils.ChangeLayersRecursively(transform, "PopupLayer");
		}

		void HideAfterDelay(tk2dTextMesh message, float delay)
		{
			TweenParms parms = new TweenParms();
			parms.Delay(delay);
			parms.Prop("color", new Color(message.color.r, message.color.g, message.color.b, 0.0f));
			parms.Ease(EaseType.Linear);
			parms.OnComplete(OnHideComplete, new object[0]);

			HOTween.To(message, 0.2f, parms);
		}

		void OnHideComplete(TweenEvent p_callbackData)
		{
			// Every label gets the same 6-second delay and 0.2-second fade, so the earliest added
			// finishes first and is at index 0.
			tk2dTextMesh message = messagesList[0];
			messagesList.RemoveAt(0);
			Destroy(message.gameObject);
		}
	}
}
