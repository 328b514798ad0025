/*
 * Unity IAP purchase callbacks: success gets the Product, and failure also gets a
 * PurchaseFailureReason.
 */
using UnityEngine;
using UnityEngine.Purchasing;


public delegate void PURCHASE_SUCCESS_CALLBACK(Product product);
public delegate void PURCHASE_FAIL_CALLBACK(Product product, PurchaseFailureReason reason);
