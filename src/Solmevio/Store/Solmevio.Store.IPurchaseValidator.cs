/*
 * Validates one purchase, or a list with a callback per item and a final one; all callbacks are
 * optional.
 */
using System;
using System.Collections.Generic;

namespace Solmevio.Store
{
    public interface IPurchaseValidator
    {
        void ValidatePurchase(PurchaseValidationData dPurchaseParameters, Action<PurchaseValidationResult, PurchaseValidationData> dDone = null);

        void ValidatePurchases(List<PurchaseValidationData> lPurchases, Action<PurchaseValidationResult, PurchaseValidationData> dStepFinished = null, Action dDone = null);
    }
}
