// Stand-in for the console store's SDK (OuyaSDK and its OuyaGameObject), a store and sign-in
// service this machine lacks. Sign-in answers a user id; the receipts hold only what a test's own
// call (SegnaAcquistato) marked bought, and a purchase is refused unless a test's own call
// (SegnaPagato) marked it paid. Answers reach the registered listeners at once.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class OuyaSDK
{
    public interface IMenuButtonUpListener { void OuyaMenuButtonUp(); }
    public interface IMenuAppearingListener { void OuyaMenuAppearing(); }
    public interface IPauseListener { void OuyaOnPause(); }
    public interface IResumeListener { void OuyaOnResume(); }

    public interface IFetchGamerUUIDListener
    {
        void OuyaFetchGamerUUIDOnSuccess(string gamerUUID);
        void OuyaFetchGamerUUIDOnFailure(int errorCode, string errorMessage);
        void OuyaFetchGamerUUIDOnCancel();
    }

    public interface IGetProductsListener
    {
        void OuyaGetProductsOnSuccess(List<Product> products);
        void OuyaGetProductsOnFailure(int errorCode, string errorMessage);
        void OuyaGetProductsOnCancel();
    }

    public interface IPurchaseListener
    {
        void OuyaPurchaseOnSuccess(Product product);
        void OuyaPurchaseOnFailure(int errorCode, string errorMessage);
        void OuyaPurchaseOnCancel();
    }

    public interface IGetReceiptsListener
    {
        void OuyaGetReceiptsOnSuccess(List<Receipt> receipts);
        void OuyaGetReceiptsOnFailure(int errorCode, string errorMessage);
        void OuyaGetReceiptsOnCancel();
    }

    public class Product { public string identifier; }
    public class Receipt { public string identifier; }

    public class Purchasable
    {
        public string productId;
        public Purchasable(string productId) { this.productId = productId; }
        public static explicit operator Purchasable(string productId) { return new Purchasable(productId); }
    }

    public static class OuyaJava
    {
        public static void JavaFetchGamerUUID() { fetchGamerUUID(); }
    }

    static readonly List<KeyValuePair<Type, object>> ascoltatori = new List<KeyValuePair<Type, object>>();
    static readonly HashSet<string> pagati = new HashSet<string>(), acquistati = new HashSet<string>();
    /// <summary>
    /// A fresh random id at each start and at each Azzera, where the real store answers with the
    /// signed-in account's own fixed id.
    /// </summary>
    static string utente = Guid.NewGuid().ToString();

    static void Registra<T>(T ascoltatore)
    {
        KeyValuePair<Type, object> voce = new KeyValuePair<Type, object>(typeof(T), ascoltatore);
        if (!ascoltatori.Contains(voce)) ascoltatori.Add(voce);
    }
    static void Togli<T>(T ascoltatore) { ascoltatori.Remove(new KeyValuePair<Type, object>(typeof(T), ascoltatore)); }
    static List<T> Di<T>() { return ascoltatori.Where(a => a.Key == typeof(T)).Select(a => (T)a.Value).ToList(); }

    public static void registerMenuButtonUpListener(IMenuButtonUpListener l) { Registra(l); }
    public static void registerMenuAppearingListener(IMenuAppearingListener l) { Registra(l); }
    public static void registerPauseListener(IPauseListener l) { Registra(l); }
    public static void registerResumeListener(IResumeListener l) { Registra(l); }
    public static void registerFetchGamerUUIDListener(IFetchGamerUUIDListener l) { Registra(l); }
    public static void registerGetProductsListener(IGetProductsListener l) { Registra(l); }
    public static void registerPurchaseListener(IPurchaseListener l) { Registra(l); }
    public static void registerGetReceiptsListener(IGetReceiptsListener l) { Registra(l); }
    public static void unregisterMenuButtonUpListener(IMenuButtonUpListener l) { Togli(l); }
    public static void unregisterMenuAppearingListener(IMenuAppearingListener l) { Togli(l); }
    public static void unregisterPauseListener(IPauseListener l) { Togli(l); }
    public static void unregisterResumeListener(IResumeListener l) { Togli(l); }
    public static void unregisterFetchGamerUUIDListener(IFetchGamerUUIDListener l) { Togli(l); }
    public static void unregisterGetProductsListener(IGetProductsListener l) { Togli(l); }
    public static void unregisterPurchaseListener(IPurchaseListener l) { Togli(l); }
    public static void unregisterGetReceiptsListener(IGetReceiptsListener l) { Togli(l); }

    public static void fetchGamerUUID()
    {
        foreach (IFetchGamerUUIDListener l in Di<IFetchGamerUUIDListener>()) l.OuyaFetchGamerUUIDOnSuccess(utente);
    }

    public static void requestReceiptList()
    {
        foreach (IGetReceiptsListener l in Di<IGetReceiptsListener>())
            l.OuyaGetReceiptsOnSuccess(acquistati.Select(id => new Receipt { identifier = id }).ToList());
    }

    public static void requestProductList(List<Purchasable> prodotti)
    {
        foreach (IGetProductsListener l in Di<IGetProductsListener>())
            l.OuyaGetProductsOnSuccess(prodotti.Select(p => new Product { identifier = p.productId }).ToList());
    }

    public static void requestPurchase(Purchasable prodotto)
    {
        bool pagato = pagati.Contains(prodotto.productId);
        if (pagato) acquistati.Add(prodotto.productId);
        foreach (IPurchaseListener l in Di<IPurchaseListener>())
        {
            if (pagato) l.OuyaPurchaseOnSuccess(new Product { identifier = prodotto.productId });
            else l.OuyaPurchaseOnFailure(402, "purchase of " + prodotto.productId + " refused: not paid");
        }
    }

    /// <summary>The app comes back to the foreground: the store's resume event.</summary>
    public static void Riprendi()
    {
        foreach (IResumeListener l in Di<IResumeListener>()) l.OuyaOnResume();
    }

    /// <summary>For a test's own call only.</summary>
    public static void SegnaPagato(string prodotto) { pagati.Add(prodotto); }
    /// <summary>For a test's own call only.</summary>
    public static void SegnaAcquistato(string prodotto) { acquistati.Add(prodotto); }

    internal static void Azzera()
    {
        ascoltatori.Clear();
        pagati.Clear();
        acquistati.Clear();
        utente = Guid.NewGuid().ToString();
    }
}

/// <summary>The store's component on the main object.</summary>
public class OuyaGameObject : MonoBehaviour
{
    public static OuyaGameObject Singleton;
    public string DEVELOPER_ID;
    public List<string> Purchasables = new List<string>();

    void Awake() { Singleton = this; }
}

