// Stand-in for the PlayStation Mobile SDK's store dialog (Sce.PlayStation.Core.Services) and the
// dialog states it reports (Sce.PlayStation.Core.Environment). The PSM device and its store are not
// here: every call finishes at once, the products come from stubs/psm_store_products.txt, every
// ticket is invalid and every purchase ends unpaid. Only a test may set PurchasesSucceedForTests.
using System;
using System.Collections.Generic;
using System.IO;

namespace Sce.PlayStation.Core.Environment
{
    public enum CommonDialogState { None, Running, Finished }
    public enum CommonDialogResult { OK, Canceled, Error }
}

namespace Sce.PlayStation.Core.Services
{
    using Sce.PlayStation.Core.Environment;

    public class InAppPurchaseProduct
    {
        public string Label { get; internal set; }
        public string Name { get; internal set; }
        public string Price { get; internal set; }
        public bool IsTicketValid { get; internal set; }
    }

    public class InAppPurchaseDialog
    {
        /// <summary>Set only by a test's own call: purchases then end paid.</summary>
        public static bool PurchasesSucceedForTests = false;

        public CommonDialogState State { get; private set; } = CommonDialogState.None;
        public CommonDialogResult Result { get; private set; } = CommonDialogResult.OK;
        public bool IsProductInfoComplete { get; private set; }
        public bool IsTicketInfoComplete { get; private set; }
        public List<InAppPurchaseProduct> ProductList { get; } = new List<InAppPurchaseProduct>();

        void finish(CommonDialogResult result)
        {
            Result = result;
            State = CommonDialogState.Finished;
        }

        /// <summary>Lists the products of the file, one "label|name|price" a line; null asks for all.</summary>
        public void GetProductInfo(string[] labels)
        {
            string path = Path.Combine(AppContext.BaseDirectory, "stubs", "psm_store_products.txt");
            if (!File.Exists(path)) { finish(CommonDialogResult.Error); return; }
            foreach (string line in File.ReadAllLines(path))
            {
                string[] cells = line.Split('|');
                if (cells.Length != 3 || (labels != null && Array.IndexOf(labels, cells[0]) < 0))
                    continue;
                if (ProductList.Find(p => p.Label == cells[0]) == null)
                    ProductList.Add(new InAppPurchaseProduct { Label = cells[0], Name = cells[1], Price = cells[2] });
            }
            IsProductInfoComplete = true;
            finish(CommonDialogResult.OK);
        }

        public void GetTicketInfo()
        {
            IsTicketInfoComplete = IsProductInfoComplete;
            finish(CommonDialogResult.OK);
        }

        public void Purchase(string label)
        {
            InAppPurchaseProduct product = ProductList.Find(p => p.Label == label);
            if (product == null || !PurchasesSucceedForTests) { finish(CommonDialogResult.Canceled); return; }
            product.IsTicketValid = true;
            finish(CommonDialogResult.OK);
        }
    }
}
