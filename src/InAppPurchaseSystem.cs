/*
 * Gates and applies in-app purchase effects by product id string. RequestProductPurchase answers
 * whether a purchase may go ahead, CompleteProductPurchase grants its effect and saves, and
 * CompleteRefundPurchase resets the flags and saves. Effects reach shared state through the
 * HandleData, GlobalData, MenuManager and GameManager singletons, so those must already be
 * initialised.
 */
using System.Collections.Generic;
using UnityEngine;

	/*
	 * RequestProductPurchase: checks whether a product may be purchased. the string input is the product id.
	 *
	 * CompleteProductPurchase: completes a purchase. how the game handles the purchase depends on the product id.
	 *
	 * CompleteRefundPurchase: takes back what is lost when a user refunds a product purchase.
	 *
	 * RequestRestoreTransactions: restores past transactions.
	 */

	public class InAppPurchaseSystem : MonoBehaviour
	{
		public bool Waiting { get { return false; } }
		
		private static Dictionary<string, int> productTableA;
		private static Dictionary<string, int> productTableB;
		private static Dictionary<string, int> productTableC;
	
		private void Awake()
		{
		}
		
		/// <summary>
		/// Returns true only for inapp_sharedFREE while SharedUnlocked is false.
		/// </summary>
		public bool RequestProductPurchase(string id)
		{
			#region iapapi
			
				switch(id)
				{
					case "inapp_sharedFREE": if (HandleData.SharedUnlocked)
											 {
												Debug.LogError("You already bought this");
												return false;
											 }
											 else return true;
											 
					case "inapp_adsFREE": if (!GlobalData.AdsEnabled)
											 {
												Debug.LogError("You already bought this");
												return false;
											 }
											 else return false;
											 
					case "inapp_singleplayer": if (!GlobalData.AdsEnabled)
											 {
												Debug.LogError("You already bought this");
												return false;
											 }
											 else return false;

					default:
						Debug.LogError("invalid product purchase id");
						return false;
				}
				
			#endregion
		}
		
		public bool RequestRestoreTransactions()
		{
				return false;
		}
		
		public void CompleteProductPurchase(string id)
		{
			#region iapapi
				
				switch(id)
				{
					case "inapp_sharedFREE": 	HandleData.SharedUnlocked = true; 
												HandleData.AddScore(250);
												// The score grants refresh MenuManager's current
												// menu, so a current menu must be set or this throws
												// a NullReferenceException.
												MenuManager.Instance.CurrentMenu.UpdateScore();
												HandleData.SaveGame();
												break;
											 
					case "inapp_adsFREE": 	GlobalData.AdsEnabled = false; 
											HandleData.AddScore(250);
											MenuManager.Instance.CurrentMenu.UpdateScore();
											HandleData.SaveGame();
											GameManager.Instance.AdvertSystem.HideBanner();
											MenuManager.Instance.HideTempBanner();
											break;
											 
					case "inapp_singleplayer": 	GlobalData.AdsEnabled = false; 
												GlobalData.isLiteVersion = false;
												// The text-asset count is taken before
												// UpdateTextAssets so HandleData.UpdateArrays
												// receives the count from before the refresh.
												int oldLength = LevelData.TextAssets.Length;
												LevelData.UpdateTextAssets();
												HandleData.UpdateArrays(oldLength);
												HandleData.SaveGame();
											// The message popup replaces any open popup, which the
											// CurrentPopup setter disables, and is enabled before
											// InitPurchaseSuccessful sets its text.
											MenuManager.Instance.CurrentPopup = MenuManager.Instance.GetComponent<MessagePopup>();
											MenuManager.Instance.CurrentPopup.Enable();
											MenuManager.Instance.GetComponent<MessagePopup>().InitPurchaseSuccessful("Purchase successful!");
											break;

					default:
						// Unknown ids are ignored without logging.
						break;
				}
				
			#endregion
		}
		
		/// <summary>
		/// Refunds reset the same flags and save, but leave the 250-point score grants in place.
		/// </summary>
		public void CompleteRefundPurchase (string id)
		{
			#region iapapi
				
				switch(id)
				{
					case "inapp_sharedFREE": 	HandleData.SharedUnlocked = false; 
												HandleData.SaveGame();
												break;
											 
					case "inapp_adsFREE": 	GlobalData.AdsEnabled = true; 
											HandleData.SaveGame();
											break;
											 
					case "inapp_singleplayer": 	GlobalData.AdsEnabled = true; 
												GlobalData.isLiteVersion = true;
												HandleData.SaveGame();
											break;

					default:
						break;
				}
				
			#endregion
		}
	}
