using System;
using System.Collections.Generic;
using System.Linq;

using Sce.PlayStation.Core.Services;

namespace Snippets
{
	/// <summary>
	/// Shared state for a store layer: the subclass fills inAppList from the store, while the game
	/// supplies productListIDs and restores purchasedItems.
	/// </summary>
	public abstract class InAppWrapperBase
	{
		public delegate void InAppErrorMessageCallback(string msg);
		public delegate void InAppPurchasesRefreshedCallback();

		protected List<InAppInfo> inAppList;

		protected InAppPurchasesRefreshedCallback inAppRefresh;
		protected InAppErrorMessageCallback logCallback;
		protected bool logErrors;
		protected bool logAll;

		protected List<ManualInAppInfo> productListIDs;
		
		/// <summary>
		/// IDs are stored exactly as passed in. isPurchased compares them case-sensitively, so
		/// callers must use the same case the store reports.
		/// </summary>
		protected List<string> purchasedItems = new List<string>();

		// Indica que ens hem pogut connectar amb el marqüesina
		// i estan recuperades les dades de l'aplicació tal i com
		// han estat entrades en mercats.
		public bool isAvailable = false;
		// Indica que la comunicació amb el mercat específic és operativa.
		protected bool isConnected = false;
		protected bool isInitialized = false;

		public abstract void refreshPurchasedItems();
		public abstract string purchaseProduct(string productName);
		public abstract void initialize(InAppErrorMessageCallback _errorCallback, InAppPurchasesRefreshedCallback _inAppRefresh, bool logErrors, bool logAll);

		// A l'iniciar l'aplicació és important passar la llista de
		// productes que volem poder demanar:

		public void setProductListIDs(List<ManualInAppInfo> prodList)
		{
			// De moment no afegim cap info.
			productListIDs = new List<ManualInAppInfo>();
			// Every product ID is lowercased and the caller's objects are changed in place, so
			// getInfoFromManualProductList can compare against a lowercased id.
			foreach (ManualInAppInfo mi in prodList)
			{
				mi.productID = mi.productID.ToLower();
				productListIDs.Add(mi);
			}
		}

		protected List<string> getProductIDsAsStringList()
		{
			List<string> llista = new List<string>();
			foreach (ManualInAppInfo mifo in productListIDs)
			{
				llista.Add(mifo.productID);
			}
			return (llista);
		}


		/// <summary>
		/// Returns null before setProductListIDs has been called, or when no entry matches after
		/// lowercasing.
		/// </summary>
		public ManualInAppInfo getInfoFromManualProductList(string id)
		{
			if (productListIDs == null)
				return (null);
			id = id.ToLower();
			for (int i=0;i<productListIDs.Count();i++)
				if (productListIDs[i].productID == id)
					return (productListIDs[i]);
			return (null);
		}

		public void addToPurchasedList(string id)
		{
			if (purchasedItems == null)
				purchasedItems = new List<string>();
			if (!purchasedItems.Contains(id))
				purchasedItems.Add(id);
		}

		/// <summary>
		/// When purchasedItems is null the list passed in is ignored and an empty list is used
		/// instead. Otherwise the caller's list becomes the stored one.
		/// </summary>
		public void setComprats(List<string> llistaComprats)
		{
			if (purchasedItems == null)
				purchasedItems = new List<string> ();
			else
				purchasedItems = llistaComprats;
		}

		public List<string> getLlistaComprats()
		{
			return (purchasedItems);
		}

		/// <summary>
		/// Reports false until the store data has been processed, even for IDs already in
		/// purchasedItems.
		/// </summary>
		public virtual bool isPurchased(string productName)
		{
            if (!isAvailable) // cannot be null if available
                return false;

			return (purchasedItems.Contains(productName));
        }

		public List<InAppInfo> getInAppPurchaseList()
		{
			return (inAppList);
		}

		public InAppInfo getInAppByID(string id)
		{
			if (string.IsNullOrEmpty(id))
				return (null);
			id = id.ToLower();
			if (inAppList == null)
				return (null);
			for (int i=0;i<inAppList.Count;i++)
				if (inAppList[i].productID.ToLower() == id)
					return (inAppList[i]);
				// Si no n'hi ha cap, retornar null;
			return (null);
		}



		// fa un recompte del primer element que NO està comprat
		// començant pels valors start.x, amb x incremntant fins a
		// trobar el primer producte no comprat. Es considera que
		// si n'hi ha algun d'aquests productes posats a la llista
		// ha d'existir, i que no cal comprovar-ho.
		public int countPurchasedItemsStartingWith(string start)
		{
			// Checks "start.0" upward and stops at the first gap. If "a.0" and "a.1" are bought
			// but "a.2" is not, the result is 2. The cap is 99.
			int i=0;

			for (; i<99; i++)
			{
				string movem = String.Format("{0}.{1}",start,i);
				if (!isPurchased(movem))
					return (i);
			}
			return (i);
		}

		// retorna el número de productes passats
		// de quina idea patòtica!. Simplement
		// mirem totes les apps que hi ha i ens quedem
		// amb les que comencin amb el baseText en concret.
		public int countAvailableItemsStartingWith(string start)
		{
			int count = 0;
			List<InAppInfo> infos = getInAppPurchaseList();
			// The trailing dot keeps "gem" from matching "gems.0". It throws if called before
			// inAppList has been filled.
			if (!start.EndsWith("."))
				start = start + ".";
			foreach (InAppInfo infoApp in infos)
			{
				if (infoApp.productID.StartsWith(start))
					count = count + 1;
			}
			return (count);
		}
	
		// retorna el primer producte disponible amb el mateix
		// nom de element + número seqüencial. Buscarà 99
		// casos possibles començant pel 0, i tornarà si el trova el primer.
		// El procés és molt simple, i retorna el primer que troba, l'únic
		// que es pot configurar és que tots els items es puguin comprar (p.e.
		// items consumibles en joc) fent un string tipus TOKEN.0, TOKEN.1, ....
		// Si retorna null, és que no n'hi ha cap disponible.
		public string getFirstAvailableOf(string baseText)
		{
			// IDs keep the case the store reports, which isPurchased compares; the manual list is
			// looked up without case. A number counts only if it is unbought and also in that list.
			for (int i=0; i<99; i++)
			{
				string movem = String.Format("{0}.{1}",baseText,i);
				if (!isPurchased(movem))
				{
					ManualInAppInfo mfo = getInfoFromManualProductList(movem);
					if (mfo != null)
						return (movem);
				}
			}
			return(null);
		}
	
		// retorna si encara queden productes de la classe
 		// marcada per aquest prefix disponibles.
		public bool isInAppAvailable(string baseText)
		{
			string next = getFirstAvailableOf(baseText);
			if (next == null)
				return (false);
			return (true);
		}

	}
}
