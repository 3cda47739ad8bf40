/*
 * Runs the main menu's store and settings screens. It fills the points purchase buttons from store
 * product lists and starts purchases through a billing back end chosen by GConst flags. Bought
 * points are added to the "L.U.P." balance kept by PrefsWriter, and the same balance pays for
 * level unlocks after a confirm popup. Purchase progress shows in purchaseStatusMessage, whose
 * parent panel is switched on before a purchase starts. PurchaseWaitingTimer is started by its
 * string name so that the success, failure and cancel callbacks can stop it with StopCoroutine.
 * Points products that must be consumed wait in consumingProducts, a first-in-first-out list that
 * gains one entry per consume request and loses one per OnConsumeSuccessfull call.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public partial class MainMenuView : MonoBehaviour {

	/// <summary>
	/// Looks for the all-levels product and builds the label "UNLOCK\n&lt;price&gt;
	/// &lt;currency&gt;". The text is kept in textUnlockAllLevelsPrice even when popupBuyAllLevels
	/// is missing. If the product is not in the list, nothing changes.
	/// </summary>
	private void PopulateDemoPopUpPrices(List<StoreKitProduct> productList){
		
		for (int a=0;a<productList.Count;a++){
			if (productList[a].productIdentifier=="com.zenvavo.muffinknightfree.alllevels"){
				textUnlockAllLevelsPrice= Language.Instance.GetText("UNLOCK")+"\n"+productList[a].price+" "+productList[a].currencyCode;
				if (popupBuyAllLevels){
					popupBuyAllLevels.buyLevelsText.SetText(textUnlockAllLevelsPrice);
				}
			}
		}
	}
	
	private void OnProductlistReceived(List<StoreKitProduct> productList) {
		// Stops the connection timeout by its name, so its "cannot connect" text does not replace
		// the status after a list has arrived. The name must match the coroutine method.
		StopCoroutine("ConnectingToServerWaitingTimer");
		
		// A list of more than two products counts as the points catalog. It is copied into
		// productsToBuy, which GetStoreKitProductForProdId searches when a transaction completes.
		// A shorter list, for example one holding only the all-levels product, only sets the demo
		// popup price.
		if (productList.Count>2){
			productsToBuy= new List<StoreKitProduct>(productList);
		    purchaseStatusMessage.SetText(string.Empty);
			ShowBuyPointsMenu(true,productList);
		}else{
			PopulateDemoPopUpPrices(productList);
		}
	}
	
	/// <summary>
	/// Labels the five points buttons, then shows or hides the menu group. The labels are set even
	/// when value is false. Buttons with no matching product keep their earlier text.
	/// </summary>
	public void ShowBuyPointsMenu(bool value,List<StoreKitProduct> productList=null){
		ShowGameFeed(false);		
		if (buyPointsMenuCurrentPoints){
			// Shows the current "L.U.P." balance, or 0 when nothing is stored.
			buyPointsMenuCurrentPoints.SetText(Language.Instance.GetText("POINTS")+"\n"+(PrefsWriter.GetValueCS("L.U.P.",0)));
		}
		if (productList!=null){
			productList.Sort(delegate(StoreKitProduct p1, StoreKitProduct p2) { return Convert.ToDouble(p1.price).CompareTo(Convert.ToDouble(p2.price)); });
			for (int a=0;a<productList.Count;a++){
				string buttonLabel=
					Language.Instance.GetText("BUY") + " " + productList[a].title + "\n" + GetPriceAndCurrency(productList[a].price,productList[a].currencyCode);
				if (a==0){
					buttonBuyPoints5.buttonText.SetText(buttonLabel);	
				}else if (a==1){
					buttonBuyPoints15.buttonText.SetText(buttonLabel);	
				}else if (a==2){
					buttonBuyPoints25.buttonText.SetText(buttonLabel);	
				}else if (a== 3){
					buttonBuyPoints50.buttonText.SetText(buttonLabel);
				}else if (a==4){
					buttonBuyPoints100.buttonText.SetText(buttonLabel);	
				}
			}
		}else{
			buttonBuyPoints5.buttonText.SetText(Language.Instance.GetText("BUY")+" 5"+"\n"+Language.Instance.GetText("POINTS"));
			buttonBuyPoints15.buttonText.SetText(Language.Instance.GetText("BUY")+" 15"+"\n"+Language.Instance.GetText("POINTS"));
			buttonBuyPoints25.buttonText.SetText(Language.Instance.GetText("BUY")+" 25"+"\n"+Language.Instance.GetText("POINTS"));
			buttonBuyPoints50.buttonText.SetText(Language.Instance.GetText("BUY")+" 50"+"\n"+Language.Instance.GetText("POINTS"));
			buttonBuyPoints100.buttonText.SetText(Language.Instance.GetText("BUY")+" 100"+"\n"+Language.Instance.GetText("POINTS"));
		}
		groupBuyPointsMenu.SetActiveRecursively(value);
	}
	
	/// <summary>
	/// A "$" code goes in front of the price with no space, so "0.99" gives "$0.99". Any other code
	/// goes after the price with a space, as the symbol that CurrencyTable returns for that code.
	/// </summary>
	private string GetPriceAndCurrency(string price,string currencyString){
		if (currencyString.Equals("$")){
			return currencyString+price;
		}else{
			return price+" "+CurrencyTable.GetSymbolStringforCurrency(currencyString);
		}
	}
	
	/// <summary>
	/// Opens the full version's store page and closes the buy-more-levels message.
	/// </summary>
	private void OnButtonGetFullVersionClicked(object sender, EventArgs eventArgs){
		Application.OpenURL ("market://details?id=com.zenvavo.muffinknight");
		ShowBuyMoreLevelsMessage(false);
	}
	/// <summary>
	/// Buys the all-levels product through the China Mobile billing view when GConst.ChinaMobile is
	/// set, and through GoogleIAB otherwise. It then stops LAN broadcasting and multiplayer and
	/// hides both level select menus, leaving the waiting panel on screen until a store callback
	/// arrives.
	/// </summary>
	private void OnButtonUnlockAllLevelsClicked(object sender, EventArgs eventArgs){
		if (GConst.ChinaMobile){
			CmBillingAndroid.Instance.RunBillingView(true,false,"com.zenvavo.muffinknightfree.alllevels");
		}else{
			GoogleIAB.purchaseProduct("com.zenvavo.muffinknightfree.alllevels");
		}
		if (lanBroadcastService) lanBroadcastService.StopBroadCasting();
		MultiplayerDisconnect();
		ShowLevelSelectMenu(false);
		ShowLevelSelectMenuWL(false,false);
		ShowWaitingForTransaction(true);
		ShowBuyMoreLevelsMessage(false);
	}
	
	private void OnButtonDismissPopupClicked(object sender, EventArgs eventArgs){
		ShowBuyMoreLevelsMessage(false);
	}
	
	/// <summary>
	/// Shows or hides the parent panel of purchaseStatusMessage. When showing it and Google billing
	/// is supported, it starts the 30 second PurchaseWaitingTimer and hides the finish button, so
	/// the player must wait for a callback or the timeout. Otherwise it shows the not-allowed text
	/// and leaves the finish button as it was.
	/// </summary>
	public void ShowWaitingForTransaction(bool value){
		purchaseStatusMessage.transform.parent.gameObject.SetActiveRecursively(value);
		if (value){
			if (GoogleIABManager.billSuported){
				StartCoroutine("PurchaseWaitingTimer",30f);
				buttonPurchaseFinish.gameObject.SetActiveRecursively(false);
				purchaseStatusMessage.SetText(Language.Instance.GetText("WAIT_FOR_TRANSACTION_TO_FINISH"));
			}else{
				purchaseStatusMessage.SetText(Language.Instance.GetText("YOU_ARE_NOT_ALLOWED_TO_MAKE_PAYMENTS"));
			}
		}
	}
	
	/// <summary>
	/// Counts down once per frame by Time.deltaTime. For the first half of the timeout the message
	/// stays as set. After that it adds the remaining seconds, rounded up: with 30 s and 14.2 s
	/// left, the text ends in 15. At zero it shows the too-long message and the finish button, so
	/// the player can leave the panel.
	/// </summary>
	private IEnumerator PurchaseWaitingTimer(float timeout){
		float timer=timeout;
		while(timer>0){
			timer-=Time.deltaTime;
			if (timer<timeout/2){
				purchaseStatusMessage.SetText(Language.Instance.GetText("WAIT_FOR_TRANSACTION_TO_FINISH")+Mathf.CeilToInt(timer));
			}
			yield return null;
		}
		purchaseStatusMessage.SetText(Language.Instance.GetText("PURCHASE_TAKING_TO_LONG"));
		buttonPurchaseFinish.gameObject.SetActiveRecursively(true);
	}
	
	/// <summary>
	/// Counts down like PurchaseWaitingTimer but shows no progress. OnProductlistReceived stops it
	/// by name when a list arrives in time.
	/// </summary>
	private IEnumerator ConnectingToServerWaitingTimer(float timeout){
		float timer=timeout;
		while(timer>0){
			timer-=Time.deltaTime;
			yield return null;
		}
		purchaseStatusMessage.SetText(Language.Instance.GetText("CANNOT_CONNECT_TO_SERVER"));
		buttonPurchaseFinish.gameObject.SetActiveRecursively(true);
	}
	
	/// <summary>
	/// Each of these handlers passes one fixed points product id to PurchaseProduct.
	/// GetPointsForProduct and OnConsumeSuccessfull turn these ids back into point amounts.
	/// </summary>
	private void OnButtonBuyPoints5Pressed(object sender, EventArgs ea){
		PurchaseProduct("com.zenvavo.muffinknightfree.5points.m");
	}
	private void OnButtonBuyPoints15Pressed(object sender, EventArgs ea){
		PurchaseProduct("com.zenvavo.muffinknightfree.15points.m");
	}
	private void OnButtonBuyPoints25Pressed(object sender, EventArgs ea){
		PurchaseProduct("com.zenvavo.muffinknightfree.25points.m");
	}
	private void OnButtonBuyPoints50Pressed(object sender, EventArgs ea){
		PurchaseProduct("com.zenvavo.muffinknightfree.50points.m");
	}
	private void OnButtonBuyPoints100Pressed(object sender, EventArgs ea){
		PurchaseProduct("com.zenvavo.muffinknightfree.100points.m");
	}
	
	private void PurchaseProduct(string productId){
		
		// Switches the status panel on before the branches run, so either outcome has somewhere to
		// show its text.
		purchaseStatusMessage.transform.parent.gameObject.SetActiveRecursively(true);
		
		// Amazon is checked before the ChinaMobile flag. When ChinaMobile is set and Amazon is
		// not, neither branch runs and only the empty panel is shown. Both store branches do the
		// same steps: on success they hide the buy menu and finish button and start the 30 s
		// timer; when billing is unavailable they show the finish button and the not-allowed text.
		if (GConst.UseAmazonIAP){
			if (AmazonIAPConnector.Instance.IsBillingAvailable()){
				AmazonIAPConnector.Instance.PurchaseProduct(productId);
				ShowBuyPointsMenu(false);
				
				buttonPurchaseFinish.gameObject.SetActiveRecursively(false);
				purchaseStatusMessage.SetText(Language.Instance.GetText("WAIT_FOR_TRANSACTION_TO_FINISH"));
				StartCoroutine("PurchaseWaitingTimer",30f);
			}else{
				ShowBuyPointsMenu(false);
				buttonPurchaseFinish.gameObject.SetActiveRecursively(true);
				purchaseStatusMessage.SetText(Language.Instance.GetText("YOU_ARE_NOT_ALLOWED_TO_MAKE_PAYMENTS"));
			}
		}else if (!GConst.ChinaMobile){
			if (GoogleIABManager.billSuported){
				GoogleIAB.purchaseProduct(productId);
				ShowBuyPointsMenu(false);
				
				buttonPurchaseFinish.gameObject.SetActiveRecursively(false);
				purchaseStatusMessage.SetText(Language.Instance.GetText("WAIT_FOR_TRANSACTION_TO_FINISH"));
				StartCoroutine("PurchaseWaitingTimer",30f);
			}else{
				ShowBuyPointsMenu(false);
				buttonPurchaseFinish.gameObject.SetActiveRecursively(true);
				purchaseStatusMessage.SetText(Language.Instance.GetText("YOU_ARE_NOT_ALLOWED_TO_MAKE_PAYMENTS"));
			}
		}
	}
	
	/// <summary>
	/// In demo levels mode, a selected index of 3 or more opens the buy-more-levels message, so
	/// points can unlock only indices 0 to 2. The chosen index is stored in selectedLevel, which
	/// OnAcceptUnlockLevel reads later.
	/// </summary>
	private void OnButtonForceUnlockPressed(object sender, EventArgs ea){
		if (GConst.DemoModeLevels){
			if (levelSelectScrollList.SelectedItem.Index>=3){
				ShowBuyMoreLevelsMessage(true);
				return;
			}
		}
		int points= PrefsWriter.GetValueCS("L.U.P.",0);
		selectedLevel= levelSelectScrollList.SelectedItem.Index;
		int levelCost= GetPointsForLevel(selectedLevel);
		string levelText=Language.Instance.GetText("LEVEL")+" "+Language.Instance.GetText("LEVEL_NAME_"+selectedLevel);
		// When the cost is above the balance, the shortfall goes into the message: a cost of 25
		// with 10 points gives 15, and accepting opens the buy points flow. When cost equals
		// balance, the unlock branch is taken.
		if (levelCost>points){
			ShowConfirmStatusMessage(Language.Instance.GetText("BUY_SOME_POINTS"), string.Format(Language.Instance.GetText("YOU_HAVE_INSUFICIENT_POINTS_TO_UNLOCK"),levelText,levelCost-points),OnAcceptBuyMorePoints,OnDeclineUnlockLevelorBuyPoints);
		}else{
			ShowConfirmStatusMessage(Language.Instance.GetText("UNLOCK_AWESOME_LEVEL"), string.Format(Language.Instance.GetText("YOU_ARE_ABOUT_TO_UNLOCK"),points,levelText,levelCost),OnAcceptUnlockLevel,OnDeclineUnlockLevelorBuyPoints);
		}
	}
	
	/// <summary>
	/// Reads the balance and cost again instead of reusing the confirm step's values, so the amount
	/// taken off matches what is stored now. It does not check the balance itself; it relies on
	/// OnButtonForceUnlockPressed showing this handler only when the balance covered the cost.
	/// </summary>
	private void OnAcceptUnlockLevel(System.Object sender, EventArgs args){
		int points= PrefsWriter.GetValueCS("L.U.P.",0);
		int levelCost = GetPointsForLevel(selectedLevel);
		PrefsWriter.SetValueCSPM("LevelUnlocked"+selectedLevel,true);
		points-=levelCost;
		PrefsWriter.SetValueCS("L.U.P.",points);
		EnableDisableSliderElements(levelSelectScrollList,true);		
		Analytics.logPageView("UNLOCKEDLEVEL", GConst.LEVEL_NAMES[selectedLevel]);
		// Runs the selection handler again on the same item, so the level list shows the level as
		// unlocked.
		OnLevelScrollListSelectedItemChanged(levelSelectScrollList.SelectedItem,null);
		popUpMessage.Hide();
	}
	
	private void OnDeclineUnlockLevelorBuyPoints(System.Object sender, EventArgs args){
		popUpMessage.Hide();
	}
	
	/// <summary>
	/// Closes the confirm popup, then opens the buy points flow with the same sender and args.
	/// </summary>
	private void OnAcceptBuyMorePoints(System.Object sender, EventArgs args){
		popUpMessage.Hide();
		OnButtonBuyPointsPressed(sender, args);
	}
	
	/// <summary>
	/// Sets every field of the shared popUpMessage before Show, including both callbacks. Each
	/// callback in this file calls Hide itself.
	/// </summary>
	private void ShowConfirmStatusMessage(string title, string description,EventHandler onPositiveButtonPressed, EventHandler onNegativeButtonPressed){
		popUpMessage.title= title;
		popUpMessage.description= description;
		popUpMessage.onPositiveButtonPressed= onPositiveButtonPressed;
		popUpMessage.onNegativeButtonPressed= onNegativeButtonPressed;
		popUpMessage.popUpWindow= popupWithDescriptionAndConfirmButtons;
		popUpMessage.soundAppear= soundPop;
		popUpMessage.Show();
	}
	
	/// <summary>
	/// Asks the store for the products the player owns; OnQueryProductsSuccessfull restores them.
	/// </summary>
	public static void InitGoogleBillingWithProducts(){
		// Lists both unlock products and all five points products. Owned items come back through
		// OnQueryProductsSuccessfull.
		GoogleIAB.queryInventory(new string[] {"com.zenvavo.muffinknightfree.alllevels", "com.zenvavo.muffinknightfree.allcharacters",
			"com.zenvavo.muffinknightfree.5points.m", "com.zenvavo.muffinknightfree.15points.m", "com.zenvavo.muffinknightfree.25points.m",
			"com.zenvavo.muffinknightfree.50points.m", "com.zenvavo.muffinknightfree.100points.m"});
	}
	
	/// <summary>
	/// Picks a points source by flag, in this order: LmMob offer wall, Amazon, China Mobile, then
	/// Google. The Amazon and Google branches hide level select and check reachability first; with
	/// no network they show the network message and finish button instead of the menu. Only the
	/// Google branch queries inventory first, so owned points products that were never consumed get
	/// consumed and credited. Every menu opened here uses the fixed labels, because no product list
	/// is passed.
	/// </summary>
	private void OnButtonBuyPointsPressed(object sender, EventArgs ea){
		if (GConst.UseChineseLmMob){
			LmMobAndroidConnector.Instance.ShowOfferWall();
		}else if (GConst.UseAmazonIAP){
			ShowLevelSelectMenu(false);
			if (Application.internetReachability!=NetworkReachability.NotReachable){
				ShowBuyPointsMenu(true);
			}else{
				buttonPurchaseFinish.gameObject.SetActiveRecursively(true);
				purchaseStatusMessage.gameObject.SetActiveRecursively(true);
				purchaseStatusMessage.SetText(Language.Instance.GetText("CHECK_NETWORK_REACHABILITY"));
			}			
		}else if (GConst.ChinaMobile){
			ShowBuyPointsMenu(true);
		}else{
			ShowLevelSelectMenu(false);
			
			if (Application.internetReachability!=NetworkReachability.NotReachable){
				InitGoogleBillingWithProducts();
				ShowBuyPointsMenu(true);
			}else{
				buttonPurchaseFinish.gameObject.SetActiveRecursively(true);
				purchaseStatusMessage.gameObject.SetActiveRecursively(true);
				purchaseStatusMessage.SetText(Language.Instance.GetText("CHECK_NETWORK_REACHABILITY"));
			}
		}
	}
	
	/// <summary>
	/// Stops the wait timer and shows a fixed failure text and the finish button. The error text is
	/// not displayed. OnPurchaseFailedAndroid forwards here.
	/// </summary>
	public void OnPurchaseFailed(string error){
		StopCoroutine("PurchaseWaitingTimer");
		purchaseStatusMessage.SetText("Purchase failed");
		buttonPurchaseFinish.gameObject.SetActiveRecursively(true);
	}
	public void OnPurchaseFailedAndroid(string error){
		OnPurchaseFailed(error);
	}
	
	public void OnPurchaseCancelledAndroid(string productId, string payload){
		OnPurchaseCancelled(productId);
	}
	
	/// <summary>
	/// Works like OnPurchaseFailed but with its own status text. OnPurchaseCancelledAndroid
	/// forwards here.
	/// </summary>
	public void OnPurchaseCancelled(string error){
		StopCoroutine("PurchaseWaitingTimer");
		purchaseStatusMessage.SetText("PURCHASE_CANCELED");
		buttonPurchaseFinish.gameObject.SetActiveRecursively(true);
	}
	
	/// <summary>
	/// Sets inPurchase. The two unlock products clear their demo flags in PrefsWriter, and any
	/// other id goes through the consume queue.
	/// </summary>
	public void OnPurchaseSuccessfullAmazon(string productId){
		StopCoroutine("PurchaseWaitingTimer");
		inPurchase= true;
		if (productId.Equals("com.zenvavo.muffinknightfree.alllevels")){
			purchaseStatusMessage.SetText("YOU_PURCHASED_MORE_LEVELS");
			PrefsWriter.SetValue("DEMO_MODE_LVLS",false);
		}else if (productId.Equals("com.zenvavo.muffinknightfree.allcharacters")){
			purchaseStatusMessage.SetText("YOU_PURCHASED_OTHER_CHARACTERS");
			PrefsWriter.SetValue("DEMO_MODE_CHARACTERS",false);
		}else{
			//amazon has no consume step: the product counts as consumed at once
			consumingProducts.Add(productId);
			OnConsumeSuccessfull();
		}
	}
	
	/// <summary>
	/// On the Google path the unlock products are applied at once. A points product is queued and
	/// sent for consumption, and its points are added only when OnConsumeSuccessfull runs for it.
	/// The finish button appears only when popUpWindow is inactive and the status message is
	/// active.
	/// </summary>
	private void OnPurchaseSuccessfullAndroid(GooglePurchase purchase){
		StopCoroutine("PurchaseWaitingTimer");
		inPurchase= true;
		if (purchase.productId.Equals("com.zenvavo.muffinknightfree.alllevels")){
			purchaseStatusMessage.SetText("YOU_PURCHASED_MORE_LEVELS");
			PrefsWriter.SetValue("DEMO_MODE_LVLS",false);
			if (!popUpWindow.gameObject.active && purchaseStatusMessage.gameObject.active){
			    buttonPurchaseFinish.gameObject.SetActiveRecursively(true);
			}
		}else if (purchase.productId.Equals("com.zenvavo.muffinknightfree.allcharacters")){
			purchaseStatusMessage.SetText("YOU_PURCHASED_OTHER_CHARACTERS");
			PrefsWriter.SetValue("DEMO_MODE_CHARACTERS",false);
			if (!popUpWindow.gameObject.active && purchaseStatusMessage.gameObject.active){
			    buttonPurchaseFinish.gameObject.SetActiveRecursively(true);
			}
		}else{
			consumingProducts.Add(purchase.productId);
			GoogleIAB.consumeProduct(purchase.productId);
		}
		
	}
	
	/// <summary>
	/// Applies owned purchases from the inventory query. Unlocks are set again, and each owned
	/// points product is queued and consumed, which credits it through OnConsumeSuccessfull. The
	/// catalog argument is not read.
	/// </summary>
	private void OnQueryProductsSuccessfull(List<GooglePurchase> purchases, List<GoogleSkuInfo> catalog){
		foreach(GooglePurchase purchase in purchases){			
			if (purchase.productId.Equals("com.zenvavo.muffinknightfree.alllevels")){
				PrefsWriter.SetValue("DEMO_MODE_LVLS",false);
			}else if (purchase.productId.Equals("com.zenvavo.muffinknightfree.allcharacters")){
				PrefsWriter.SetValue("DEMO_MODE_CHARACTERS",false);
			}else{
				consumingProducts.Add(purchase.productId);
				GoogleIAB.consumeProduct(purchase.productId);
			}
		}
	}
	
	/// <summary>
	/// Takes the oldest queued id, so consume results match requests in the order they were made.
	/// With a queue of [15points, 5points], the first call credits product2Points and the second
	/// credits 5. An empty queue is reported as a failure. An id that matches none of the five adds
	/// nothing and leaves inPurchase unchanged.
	/// </summary>
	private void OnConsumeSuccessfull(){
		if (consumingProducts.Count>0){
			string productId= consumingProducts[0];
				consumingProducts.RemoveAt(0);
			
			if (productId.Equals("com.zenvavo.muffinknightfree.5points.m")){	
				ShowTransactionStatusAndroid(5);			
			}
			if (productId.Equals("com.zenvavo.muffinknightfree.15points.m")){			
				ShowTransactionStatusAndroid(product2Points);
			}
			if (productId.Equals("com.zenvavo.muffinknightfree.25points.m")){
				ShowTransactionStatusAndroid(product3Points);
			}
			if (productId.Equals("com.zenvavo.muffinknightfree.50points.m")){
				ShowTransactionStatusAndroid(product4Points);
			}
			if (productId.Equals("com.zenvavo.muffinknightfree.100points.m")){
				ShowTransactionStatusAndroid(product5Points);
			}			
		}else{
			OnPurchaseFailedAndroid("product not available");
		}
	}
	
	/// <summary>
	/// Adds to the stored balance and writes it back: 10 stored plus 5 gives 15. It then clears the
	/// inPurchase flag that the success callbacks set.
	/// </summary>
	private void ShowTransactionStatusAndroid(int points){
		int prevPoints= PrefsWriter.GetValueCS("L.U.P.",0);
		prevPoints+=points;
		PrefsWriter.SetValueCS("L.U.P.",prevPoints);
		string message= Language.Instance.GetText("YOU_HAVE_PURCHASED")+" "+points+" "+Language.Instance.GetText("POINTS");
		
		purchaseStatusMessage.SetText(message);
		if (!popUpWindow.gameObject.active && purchaseStatusMessage.gameObject.active){
			buttonPurchaseFinish.gameObject.SetActiveRecursively(true);
		}
		inPurchase=false;
	}
	
	/// <summary>
	/// On the StoreKit path, the analytics event is logged before the timer stops. Points products
	/// are credited through ShowTransactionStatus, which looks the id up in productsToBuy.
	/// </summary>
	private void OnPurchaseSuccessfull(StoreKitTransaction transaction){
		Analytics.logPageView("PURCHASE", transaction.productIdentifier);
		StopCoroutine("PurchaseWaitingTimer");
		if (transaction.productIdentifier.Equals("com.zenvavo.muffinknightfree.alllevels")){
			purchaseStatusMessage.SetText("YOU_PURCHASED_MORE_LEVELS");
			PrefsWriter.SetValue("DEMO_MODE_LVLS",false);
			if (!popUpWindow.gameObject.active && purchaseStatusMessage.gameObject.active){
			    buttonPurchaseFinish.gameObject.SetActiveRecursively(true);
			}
		}else if (transaction.productIdentifier.Equals("com.zenvavo.muffinknightfree.allcharacters")){
			purchaseStatusMessage.SetText("YOU_PURCHASED_OTHER_CHARACTERS");
			PrefsWriter.SetValue("DEMO_MODE_CHARACTERS",false);
			if (!popUpWindow.gameObject.active && purchaseStatusMessage.gameObject.active){
			    buttonPurchaseFinish.gameObject.SetActiveRecursively(true);
			}
		}else{
			ShowTransactionStatus(transaction.productIdentifier,true);
		}
	}
	
	/// <summary>
	/// When success is true, message holds a product id and is replaced by the result text. If
	/// productsToBuy has no such id, for example because no catalog was ever received, no points
	/// are added and a fixed no-match text is shown. When success is false, message is shown as
	/// passed. The finish button is shown in every case.
	/// </summary>
	private void ShowTransactionStatus(string message,bool success){
		if (success){
			StoreKitProduct item= GetStoreKitProductForProdId(message);
			if (item!=null){
				int points = GetPointsForProduct(item);
				int prevPoints= PrefsWriter.GetValueCS("L.U.P.",0);
				prevPoints+=points;
				PrefsWriter.SetValueCS("L.U.P.",prevPoints);
				message= string.Format(Language.Instance.GetText("YOU_HAVE_RECEIVED_LEVEL_UP_POINTS"),points);
				
				if (availablePoints){
					// Refreshes availablePoints from the value just written.
					availablePoints.text = PrefsWriter.GetValueCS("L.U.P.",0).ToString();
				}
				
			}else{
				message= "There is no product matching\nthat Product Identifier";
			}
		}
		buttonPurchaseFinish.gameObject.SetActiveRecursively(true);
		purchaseStatusMessage.SetText(message);
	}
	
	/// <summary>
	/// Searches the list in order and returns null when productsToBuy is unset or nothing matches.
	/// </summary>
	private StoreKitProduct GetStoreKitProductForProdId(string prodId){
		if (productsToBuy!=null){
			foreach (StoreKitProduct product in productsToBuy){
				if (product.productIdentifier.Equals(prodId)){
					return product;
				}
			}
			return null;
		}else{
		
		return null;
		}

	}
	
	/// <summary>
	/// Returns 0 for an id it does not know. Only the 5 point product uses a fixed number; the
	/// others read the fields product2Points to product5Points.
	/// </summary>
	private int GetPointsForProduct(StoreKitProduct product){
		if (product.productIdentifier.Equals("com.zenvavo.muffinknightfree.5points.m")){
			return 5;
		}
		if (product.productIdentifier.Equals("com.zenvavo.muffinknightfree.15points.m")){
			return product2Points;
		}
		if (product.productIdentifier.Equals("com.zenvavo.muffinknightfree.25points.m")){
			return product3Points;
		}
		if (product.productIdentifier.Equals("com.zenvavo.muffinknightfree.50points.m")){
			return product4Points;
		}
		if (product.productIdentifier.Equals("com.zenvavo.muffinknightfree.100points.m")){
			return product5Points;
		}
		return 0;		
	}
	
	private void OnButtonResetButtonPositionsClicked(System.Object sender, EventArgs eventArgs){
		ResetButtonPositions();
	}
	
	/// <summary>
	/// This method and the two layout handlers below take GUILayoutCreator from the first child of
	/// buttonPostionCamera, so that camera needs at least one child.
	/// </summary>
	private void ResetButtonPositions(){
		GUILayoutCreator layoutManager = buttonPostionCamera.transform.GetChild(0).GetComponent<GUILayoutCreator>();
		if (layoutManager) {
			layoutManager.LoadDefaultButtonPosFromPref();
		} else {
			DebugMuffin.LogError("LayoutManager Not Found");
		}
	}
	
	private void ShowCustomizeButtonsPositionsMenu(bool value){
		buttonPostionCamera.gameObject.SetActiveRecursively(value);
		buttonBackButtonPositions.transform.parent.gameObject.SetActiveRecursively(value);
		// Init runs only when the editor is being shown, not when it is hidden.
		GUILayoutCreator layoutManager = buttonPostionCamera.transform.GetChild(0).GetComponent<GUILayoutCreator>();
		if (value && layoutManager) {
			layoutManager.Init();
		}
		ShowGameFeed(false);
	}
	
	private void OnButtonBackButtonPositionsClicked(System.Object sender, EventArgs eventArgs){
		GUILayoutCreator layoutManager = buttonPostionCamera.transform.GetChild(0).GetComponent<GUILayoutCreator>();
		if (layoutManager) {
			// Saves the edited positions and colliders before closing the editor and going back to
			// options.
			layoutManager.CalculateColidersAndSaveButtonsPositions();
		} else {
			DebugMuffin.LogError("LayoutManager Not Found");
		}
		ShowCustomizeButtonsPositionsMenu(false);
		ShowOptionsMenu(true);
	}
	
	private void OnMogaBackClicked(System.Object sender, EventArgs eventArgs){
		buttonBackMoga.transform.parent.gameObject.SetActiveRecursively(false);
		buttonBackMogaPro.transform.parent.gameObject.SetActiveRecursively(false);
		ShowOptionsMenu(true);
	}
	
	private void OnButtonSinglePlayerClicked(System.Object sender, EventArgs eventArgs){
		ShowMainMenu(false,false);
		
		// A PrestigeMode above 0 sends the player to mode choice first. Otherwise single player is
		// set and level select opens directly.
		if (PrefsWriter.GetValueCS("PrestigeMode",0)>0){
			ShowPlayerModes(true);
		}else{
			PrefsWriter.PlayMode=PlayMode.SinglePlayer;
			ShowLevelSelectMenu(true);			
		}
		
		// Each tween has a name, so StopByName cancels a running one before the knight and muffin
		// move off screen over 0.5 s.
		iTween.StopByName(knightRed, "knightRedTween");
		knightRed.MoveTo(knightRedPosOutside.position, 0.5f, 0f, EaseType.easeOutExpo, "knightRedTween");
		
		iTween.StopByName(knightRed, "knightRedScaleTween");
		knightRed.ScaleTo(knightRedPosOutside.lossyScale, 0.5f, 0f, EaseType.easeOutExpo, "knightRedScaleTween");
		
		iTween.StopByName(muffinLarge, "muffinLargeTween");
		muffinLarge.MoveTo(muffinPosOutside.position, 0.5f, 0f, EaseType.easeOutExpo, "muffinLargeTween");
	}
		
	
	private void OnButtonMultiplayerClicked(System.Object sender, EventArgs eventArgs){
		// Hides the Game Center sliding menu when its achievements button is visible.
		// OnButtonGameCenterClicked does the reverse for the multiplayer menu.
		if (buttonAchievements.gameObject.active){
			slidingMenuGameCenter.HideSlidingElements();
		}
	}
	
	private void OnButtonLocalMultiplayerClicked(System.Object sender, EventArgs eventArgs){
		// Copies PrestigeMode into PlayerMode before the local menus open. The online handler
		// below does the same.
		PrefsWriter.SetValueCS("PlayerMode",PrefsWriter.GetValueCS("PrestigeMode",0));
		ShowLocalModeMenu(false);
		ShowLocalMultiplayerMenu(true);
	}
	
	private void OnButtonOnlineMultiplayerClicked(System.Object sender, EventArgs eventArgs){
		PrefsWriter.SetValueCS("PlayerMode",PrefsWriter.GetValueCS("PrestigeMode",0));
		ShowOnlineModeMenu(false);
		
		NetworkReachability reachability= Application.internetReachability;
		// On mobile data, the Wi-Fi advice popup is shown with ShowGCInterface as its background
		// action, so matchmaking starts when the player dismisses it. Any other reachability goes
		// straight to ShowGCInterface.
		if (reachability==NetworkReachability.ReachableViaCarrierDataNetwork){
			popUpWindow.SetBackGroundButtonAction(ShowGCInterface);
			popUpWindow.SetTitle(string.Empty);
			popUpWindow.SetMessage(Language.Instance.GetText("FOR_BEST_EXPERIENCE_WIFI_IS_RECOMMENDED"));
			popUpWindow.gameObject.SetActiveRecursively(true);
		} else {
			ShowGCInterface(null,null);
		}
	}
	
	void ShowGCInterface(System.Object sender, EventArgs eventArgs) {
		// Uses group 0 for online versus play and 1 otherwise, and passes it to the matchmaker
		// with a minimum and maximum of 2 players. The popup is closed and the online variables
		// are reset before InitiatedOnlineMultiplayer is set and authentication starts.
		uint playerGroup;
		if (PrefsWriter.PlayMode==PlayMode.MultiplayerVSOnline){
			playerGroup=0;
		}else{
			playerGroup=1;
		}
		
		popUpWindow.gameObject.SetActiveRecursively(false);
		ResetOnlineMultiplayerVariables();
		InitiatedOnlineMultiplayer= true;
		GameCenterBinding.authenticateLocalPlayer();
		DebugConsole.LogRenrania("Finding match with group: " + playerGroup);
		GameCenterMultiplayerBinding.showMatchmakerWithFilters(
			2,
			2,
             playerGroup,
			0
      	);
	}
	
	private void OnButtonOptionsClicked(System.Object sender, EventArgs eventArgs){
		ShowMainMenu(false,false);
		
		iTween.StopByName(knightRed, "knightRedTween");
		knightRed.MoveTo(knightRedPosOutside.position, 0.5f, 0f, EaseType.easeOutExpo, "knightRedTween");
		
		iTween.StopByName(knightRed, "knightRedScaleTween");
		knightRed.ScaleTo(knightRedPosOutside.lossyScale, 0.5f, 0f, EaseType.easeOutExpo, "knightRedScaleTween");
		
		iTween.StopByName(muffinLarge, "muffinLargeTween");
		muffinLarge.MoveTo(muffinPosOutside.position, 0.5f, 0f, EaseType.easeOutExpo, "muffinLargeTween");
		
		ShowOptionsMenu(true);
	}
	
	private void OnButtonGameCenterClicked(System.Object sender, EventArgs eventArgs){
		Achievements.SocialNetworkRefreshAchievements();
		if (buttonMultiplayerOnline.gameObject.active){
			slidingMenuMultiplayer.HideSlidingElements();
		}
	}
	
	private void OnButtonAchievementsClicked(System.Object sender, EventArgs eventArgs){
		Achievements.SocialNetworkShowAchievements();
	}
	
	private void OnButtonLeaderboardsClicked(System.Object sender, EventArgs eventArgs){
		Achievements.SocialNetworkShowLeaderboards();
	}
	
	private void OnButtonBackOptionsClicked(System.Object sender, EventArgs eventArgs){
		ShowOptionsMenu(false);
		ShowMainMenu(true,false);
	}
	
	private void OnButtonOpenfeintClicked(System.Object sender, EventArgs eventArgs){
		OpenFeintController.Instance.OpenDashboard();
	}
	
	private void OnButtonNearMeClicked(System.Object sender, EventArgs eventArgs){
		if (GConst.ChineseOnlyBuild){
			NearMeHandler.Instance.ShowDashboard();
		}
	}
	
	private void OnButtonTheAppsClicked(System.Object sender, EventArgs eventArgs){
		Application.OpenURL("http://m.cafe.naver.com/ArticleList.nhn?search.clubid=23596857&search.menuid=138&search.boardtype=L");
	}
	
	private void OnButtonSoundTogglePressed(System.Object sender, EventArgs ea){
		// Flips the stored SoundOn value, which defaults to true, then reads it back for audio,
		// the checkmark and analytics. The first press with nothing stored saves false.
		PrefsWriter.SetValue("SoundOn",!PrefsWriter.GetValue("SoundOn",true));
		AudioUtils.SfxOn=PrefsWriter.GetValue("SoundOn",true);
		SetCheckMarkEnabled(checkmarkSoundFx,PrefsWriter.GetValue("SoundOn",true));
		if (PrefsWriter.GetValue("SoundOn",true)){
			Analytics.logEvent("SETTINGS", "SOUND", "ON");
		}else{
			Analytics.logEvent("SETTINGS", "SOUND", "OFF");
		}
	}
	
	private void OnButtonRestorePurchasesClicked(System.Object sender, EventArgs ea){
		// Only the Amazon path can restore purchases. Every other setup, and Amazon without
		// billing, goes straight to the failure popup.
		if (GConst.UseAmazonIAP){
			if (AmazonIAPConnector.Instance.IsBillingAvailable()){
				AmazonIAPConnector.Instance.RestoreTransactions();
			}else{
				OnRestoreTransactionFailed(Language.Instance.GetText("YOU_ARE_NOT_ALLOWED_TO_MAKE_PAYMENTS"));
			}
		}else{
			OnRestoreTransactionFailed(Language.Instance.GetText("YOU_ARE_NOT_ALLOWED_TO_MAKE_PAYMENTS"));
		}
	}
	
	/// <summary>
	/// Both restore results set OnPopUpRestoreTransactionsHideClicked as the popup's background
	/// action and hide the options menu. If popUpWindow is missing, nothing happens.
	/// </summary>
	public void OnRestoreTransactionFinishedSuccessfull(){
		if (popUpWindow){
			popUpWindow.SetBackGroundButtonAction(OnPopUpRestoreTransactionsHideClicked);
			popUpWindow.SetTitle(string.Empty);
			popUpWindow.SetMessage(Language.Instance.GetText("TRANSACTIONS_RESTORED")+"\n\n\n");
			popUpWindow.gameObject.SetActiveRecursively(true);
			ShowOptionsMenu(false);	
		}		
	}
	
	public void OnRestoreTransactionFailed(string msg){
		if (popUpWindow){
			popUpWindow.SetBackGroundButtonAction(OnPopUpRestoreTransactionsHideClicked);
			popUpWindow.SetTitle(Language.Instance.GetText("TRANSACTIONS_RESTORED_FAILED"));
			popUpWindow.SetMessage(msg);
			popUpWindow.gameObject.SetActiveRecursively(true);
			ShowOptionsMenu(false);	
		}
	}
}
