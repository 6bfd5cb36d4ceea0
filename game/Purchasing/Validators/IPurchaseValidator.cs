/*
 * Checks an in-app purchase from its Unity IAP event arguments and configuration builder, returns
 * a bool, and passes a validation request structure to onSuccess.
 */
namespace Welvalin.Purchasing.Validators
{
    using Welvalin.App.Server.Teldevel.Structures;
    using System;
    using UnityEngine.Purchasing;

    public interface IPurchaseValidator
    {
        bool Validate(PurchaseEventArgs args,
                      ConfigurationBuilder configurationBuilder,
                      Action<ValidatePurchaseRequestStructure> onSuccess);
    }
}
