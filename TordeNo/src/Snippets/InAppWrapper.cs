using System;
using System.Collections.Generic;
using Sce.PlayStation.Core.Services;

namespace Snippets {
	/// <summary>
	/// Store wrapper driven by a state machine. update() must be called every frame to advance the
	/// asynchronous dialog calls.
	/// </summary>
	public class InAppWrapper : InAppWrapperBase
	 { 
		// objecte SCE del diàleg per controlar in apps
	    private InAppPurchaseDialog iapSCEDialog;
		InAppErrorMessageCallback errorCallback;
		// Estats del FSM per comprar InApps
		enum InAppStatus
		{
			NotInitializedYet,
			Initialize,
			GetProductInfo,
			GetTicketInfo,
			ProcessingData,
			Ready,
			PurchasingItem,
			Failed
		};
		
		/// <summary>
		/// Nothing happens until initialize() moves the state out of NotInitializedYet.
		/// </summary>
		InAppStatus status = InAppStatus.NotInitializedYet;
		
		// initialize the InAppPurchaseDialog obj
		public override void initialize(InAppErrorMessageCallback _errorCallback, InAppPurchasesRefreshedCallback _inAppRefresh, bool logErrors, bool logAll)
		{
			this.logErrors = logErrors;
			this.logAll = logAll;
			
			errorCallback = _errorCallback;
			inAppRefresh = _inAppRefresh;
			isAvailable = false;
					
			iapSCEDialog = new InAppPurchaseDialog();
			status = InAppStatus.Initialize;
			return;
		}
		
		// update the FSM to get the latest results
		public void update()
		{
			// Any exception from the state machine is swallowed, so the state stays where it was
			// and the step is retried on the next update.
			try
			{
				inAppFSM();
			}
			catch (Exception ex)
			{
				cpp.unused(ex);
			}
		}
		
		// FSM to get the results of the current execution
		private void inAppFSM()
		{
			if (status == InAppStatus.NotInitializedYet)
				return;
			// Failed is terminal: a product or ticket query error stops the store until
			// initialize() is called again.
			if (status == InAppStatus.Failed)
			{
				// do nothing, it's over.
				return;
			}
			switch (status)
			{
				case InAppStatus.Initialize:
					// first thing we need to do is obtain the store data
					status = InAppStatus.GetProductInfo;
					iapSCEDialog.GetProductInfo(null);
					break;
				case InAppStatus.GetProductInfo:
					if (iapSCEDialog.State == Sce.PlayStation.Core.Environment.CommonDialogState.Finished)
					{
						if (iapSCEDialog.Result != Sce.PlayStation.Core.Environment.CommonDialogResult.OK)
						{
							status = InAppStatus.Failed;
							break;
						}
						if (iapSCEDialog.Result == Sce.PlayStation.Core.Environment.CommonDialogResult.OK)
						{
							// continue with the next step
							status = InAppStatus.GetTicketInfo;
							iapSCEDialog.GetTicketInfo();
						}
						else
						{
						}
					}
					else
					{
						// still pending
					}
					break;
				case InAppStatus.GetTicketInfo:
					if (iapSCEDialog.State == Sce.PlayStation.Core.Environment.CommonDialogState.Finished)
					{
						if (iapSCEDialog.Result != Sce.PlayStation.Core.Environment.CommonDialogResult.OK)
						{
							status = InAppStatus.Failed;
							break;
						}
						if (iapSCEDialog.Result == Sce.PlayStation.Core.Environment.CommonDialogResult.OK)
						{
							// continue with the next step
							status = InAppStatus.ProcessingData;
						}
						else
						{
						}
					}
					else
					{
						// still pending
					}
					break;
				case InAppStatus.ProcessingData:
					processRetrievedData();
					status = InAppStatus.Ready;	
					break;
				case InAppStatus.PurchasingItem:
					if (iapSCEDialog.State == Sce.PlayStation.Core.Environment.CommonDialogState.Finished)
					{
						if (iapSCEDialog.Result != Sce.PlayStation.Core.Environment.CommonDialogResult.OK)
						{
							// A cancelled or failed purchase returns to Ready, so a new purchase
							// can be tried.
							status = InAppStatus.Ready; // revert back to ready such that it can work.
							break;
						}
						if (iapSCEDialog.Result == Sce.PlayStation.Core.Environment.CommonDialogResult.OK)
						{
							// update as needed
							status = InAppStatus.ProcessingData;
						}
						else
						{
						}
					}
					else
					{
						// State is still pending.
					}
					break;
			}
		}
		
		// proces the results of the data.
		// if the data is incomplete, we need to start over.
		private void processRetrievedData()
		{
			// Incomplete product or ticket info restarts the whole query from Initialize.
			if (iapSCEDialog.IsProductInfoComplete == false || iapSCEDialog.IsTicketInfoComplete == false)
			{
				status = InAppStatus.Initialize;
				return;
			}
			updateListingAndPurchasedItems();
		}
		// function that updates the state of listing based in what we received from the SCE Services Dialog
		private void updateListingAndPurchasedItems()
		{
			// The list is built separately and then swapped in, so readers never see a partial
			// list. Purchased IDs are only ever added, never removed.
			List<InAppInfo> inAppListTmp = new List<InAppInfo>();
			
			foreach (InAppPurchaseProduct inapp in iapSCEDialog.ProductList)
			{
				InAppInfo newIn = new InAppInfo();
				newIn.formattedPrice = inapp.Price;
				newIn.name = inapp.Name;
				newIn.product = inapp;
				newIn.productID = inapp.Label;
				inAppListTmp.Add(newIn);
				if (inapp.IsTicketValid)
				{
					addToPurchasedList(inapp.Label);
				}
			}
			inAppList = inAppListTmp;
			
			// isAvailable must be set before refreshPurchasedItems, because that method only fires
			// the callback when the store is available.
			isAvailable = true;
			refreshPurchasedItems();
		}
		
		public void close()
		{
		}
		
		// lets try to PURCHASE a product.
		public override string purchaseProduct(string productName)
		{
			// Aqui farà que passi l'estat a Purchase item i que dispari l'acció
			// de comprar el producte passat.
			if (status == InAppStatus.Ready)
			{
				// Purchase requests are ignored unless the state is Ready. The empty return value
				// carries no status.
				status = InAppStatus.PurchasingItem;
			    iapSCEDialog.Purchase(productName);
			}
			return ("");
		}
        public override void refreshPurchasedItems()
        {
			if (inAppRefresh != null && isAvailable == true)
	            inAppRefresh();
        }
	}
 }
