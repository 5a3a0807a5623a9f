/*
 * Handles OUYA store purchases and turns them into license entries in glo.LICENZE. Awake publishes
 * the component as glo.NEGOZIO and registers it for the SDK callbacks, which fill the cached
 * receipt and product lists and the gamer UUID. A successful purchase, a resume, or a purchase
 * request for an item already in the receipts calls RegistraAcquisto. RegistraAcquisto records the
 * license, calls MOCORE.Registra and, after a three-second pause, MOCORE.getInfo.
 */
using System.Collections.Generic;
using UnityEngine;

public class negozio : MonoBehaviour, OuyaSDK.IMenuButtonUpListener, OuyaSDK.IMenuAppearingListener, OuyaSDK.IPauseListener, OuyaSDK.IResumeListener, OuyaSDK.IFetchGamerUUIDListener, OuyaSDK.IGetProductsListener, OuyaSDK.IPurchaseListener, OuyaSDK.IGetReceiptsListener
{
    public string ID_UTENTE;
    /// <summary>
    /// Both lists are emptied and refilled by their success callbacks; isAcquistato and onResume
    /// read the receipts.
    /// </summary>
    private List<OuyaSDK.Product> m_products = new List<OuyaSDK.Product>();
    private List<OuyaSDK.Receipt> m_receipts = new List<OuyaSDK.Receipt>();	
	
    /// <summary>
    /// Registers the same eight listeners that OnDestroy removes, so a listener added here needs a
    /// matching unregister there.
    /// </summary>
    public void RegEvent()
    {
        OuyaSDK.registerMenuButtonUpListener(this);
        OuyaSDK.registerMenuAppearingListener(this);
        OuyaSDK.registerPauseListener(this);
        OuyaSDK.registerResumeListener(this);
        OuyaSDK.registerFetchGamerUUIDListener(this);
        OuyaSDK.registerGetProductsListener(this);
        OuyaSDK.registerPurchaseListener(this);
        OuyaSDK.registerGetReceiptsListener(this);
    }

    void Awake(){
        glo.NEGOZIO = this;
        RegEvent();        
    }

    void OnDestroy()
    {
        OuyaSDK.unregisterMenuButtonUpListener(this);
        OuyaSDK.unregisterMenuAppearingListener(this);
        OuyaSDK.unregisterPauseListener(this);
        OuyaSDK.unregisterResumeListener(this);
        OuyaSDK.unregisterFetchGamerUUIDListener(this);
        OuyaSDK.unregisterGetProductsListener(this);
        OuyaSDK.unregisterPurchaseListener(this);
        OuyaSDK.unregisterGetReceiptsListener(this);
    }

    // IMenuButtonUpListener
    public void OuyaMenuButtonUp()
    {
        Debug.Log(System.Reflection.MethodBase.GetCurrentMethod().ToString());
    }

    // IMenuAppearingListener
    public void OuyaMenuAppearing()
    {
        Debug.Log(System.Reflection.MethodBase.GetCurrentMethod().ToString());
    }

    // IPauseListener
    public void OuyaOnPause()
    {
        Debug.Log(System.Reflection.MethodBase.GetCurrentMethod().ToString());
    }

    // IResumeListener
    public void OuyaOnResume()
    {
        Debug.Log(System.Reflection.MethodBase.GetCurrentMethod().ToString());
        // A resume requests receipts again and registers every purchase held so far.
        onResume();
    }

    // IFetchGamerUUIDListener
    public void OuyaFetchGamerUUIDOnSuccess(string gamerUUID)
    {   
        ID_UTENTE = gamerUUID;
        // The gamer UUID is copied into glo.mac; failure and cancel both reset it to an empty
        // string.
        glo.mac = ID_UTENTE;
        
        Debug.Log(System.Reflection.MethodBase.GetCurrentMethod().ToString());
    }
    
    // IFetchGamerUUIDListener
    public void OuyaFetchGamerUUIDOnFailure(int errorCode, string errorMessage)
    {
        ID_UTENTE = "";
        glo.mac = ID_UTENTE;
        Debug.Log(System.Reflection.MethodBase.GetCurrentMethod().ToString());
    }
    
    // IFetchGamerUUIDListener
    public void OuyaFetchGamerUUIDOnCancel()
    {
        ID_UTENTE = "";
        glo.mac = ID_UTENTE;
        Debug.Log(System.Reflection.MethodBase.GetCurrentMethod().ToString());
    }
    
    // IGetProductsListener
    public void OuyaGetProductsOnSuccess(List<OuyaSDK.Product> products)
    {
        // Clearing first means the cache holds only the latest reply, never a union of replies.
        m_products.Clear();

        foreach (OuyaSDK.Product p in products)
        {
            m_products.Add(p);
        }
    }

    // IGetProductsListener
    public void OuyaGetProductsOnFailure(int errorCode, string errorMessage)
    {
        Debug.LogError(string.Format("OuyaGetProductsOnFailure: error={0} errorMessage={1}", errorCode, errorMessage));
    }

    // IGetProductsListener
    public void OuyaGetProductsOnCancel()
    {
        Debug.LogError("OuyaGetProductsOnCancel:");        
    }

    // IPurchaseListener
    public void OuyaPurchaseOnSuccess(OuyaSDK.Product product)
    {
        Debug.Log("OK Acquisto di:" + product.identifier);
        RegistraAcquisto(product.identifier);        
    }
    
        /// <summary>
        /// Registers each receipt already in m_receipts. The receipts requested by
        /// CaricaAcquistiOUYA reach that list only through OuyaGetReceiptsOnSuccess, so this loop
        /// uses whatever the cache held when it runs.
        /// </summary>
        void onResume(){
        CaricaAcquistiOUYA();
        Debug.Log("Negozio Resume");
        foreach(OuyaSDK.Receipt item in m_receipts){
            Debug.Log("Gia Acquistato " + item.identifier);
            RegistraAcquisto(item.identifier);
        }
    }
    
    /// <summary>
    /// Removes the "senza_licenza" placeholder, then adds the product id unless glo.LICENZE already
    /// holds it, so repeated calls for one product leave one entry. MOCORE.Registra and the
    /// ricarica coroutine run on every call, duplicates included.
    /// </summary>
    void RegistraAcquisto(string prodotto){
        bool aggiungi = true;
        Debug.Log("AZIONE RegistraAcquisto " + prodotto); 
        glo.LICENZE.Remove("senza_licenza");
        foreach(string item in glo.LICENZE){
            Debug.Log("AZIONE Registra Acquisto Controllo --> " + item);
            if(item == prodotto){
                aggiungi = false;
            }
        }
        
        if(aggiungi)
            glo.LICENZE.Add(prodotto);
        Debug.Log("AZIONE RegistraAcquisto FASE 2");
        MOCORE.Registra();
        StartCoroutine(ricarica());
                
    }

    /// <summary>
    /// Holds glo.pausa true for three seconds, then clears it and calls MOCORE.getInfo.
    /// </summary>
    System.Collections.IEnumerator ricarica(){
        glo.pausa = true;
        yield return new WaitForSeconds(3);
        glo.pausa = false;
        MOCORE.getInfo();
    }

    // IPurchaseListener
    public void OuyaPurchaseOnFailure(int errorCode, string errorMessage)
    {
        Debug.LogError(string.Format("OuyaPurchaseOnFailure: error={0} errorMessage={1}", errorCode, errorMessage));
    }

    // IPurchaseListener
    public void OuyaPurchaseOnCancel()
    {
        Debug.LogError("OuyaPurchaseOnCancel:");
    }

    // IGetReceiptsListener
    public void OuyaGetReceiptsOnSuccess(List<OuyaSDK.Receipt> receipts)
    {
        m_receipts.Clear();

        foreach (OuyaSDK.Receipt r in receipts)
        {
            m_receipts.Add(r);
            Debug.Log("ACQUISTO ------> " + this.ID_UTENTE + " \n " + r.identifier);
        }        
    }

    // IGetReceiptsListener
    public void OuyaGetReceiptsOnFailure(int errorCode, string errorMessage)
    {
        Debug.LogError(string.Format("OuyaGetReceiptsOnFailure: error={0} errorMessage={1}", errorCode, errorMessage));
    }

    // IGetReceiptsListener
    public void OuyaGetReceiptsOnCancel()
    {
        Debug.LogError("OuyaGetReceiptsOnCancel:");
    }
	
	/// <summary>
	/// Checks the cached receipts after requesting fresh ones. An owned product is registered
	/// directly and no purchase request is sent; otherwise the result comes back through the
	/// IPurchaseListener callbacks.
	/// </summary>
	public void LanciaAcquistoOUYA(string prodotto){
        CaricaAcquistiOUYA();
        if(!isAcquistato(prodotto)){
            Debug.Log ("Acquisto di:" + prodotto);
            OuyaSDK.requestPurchase((OuyaSDK.Purchasable)prodotto);	
        }else{
            RegistraAcquisto(prodotto);
        }
	}
	
	/// <summary>
	/// Both requests answer through the callbacks above: the UUID sets ID_UTENTE and glo.mac, and
	/// the receipt list replaces m_receipts.
	/// </summary>
	public void CaricaAcquistiOUYA(){
        OuyaSDK.fetchGamerUUID();
        OuyaSDK.requestReceiptList();	   				
	}
	
	/// <summary>
	/// Wraps each identifier from OuyaGameObject.Singleton.Purchasables as a Purchasable and asks
	/// for their product details, which arrive in OuyaGetProductsOnSuccess.
	/// </summary>
	void CaricaListaProdottiOUYA(){
        List<OuyaSDK.Purchasable> productsIdList = new List<OuyaSDK.Purchasable>();

        foreach (string productIdentifier in OuyaGameObject.Singleton.Purchasables)
        {
            productsIdList.Add(new OuyaSDK.Purchasable(productIdentifier));
        }
		
		
		OuyaSDK.requestProductList(productsIdList);

	}

    /// <summary>
    /// Linear search of the cached receipts by exact identifier match.
    /// </summary>
    public bool isAcquistato(string id_prodotto){
        foreach(OuyaSDK.Receipt item in m_receipts){
            if(item.identifier == id_prodotto)
                return true;
        }
        return false;
    }

}
