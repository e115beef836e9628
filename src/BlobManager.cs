/*
 * Persistent singleton that owns the skin prefabs in Blobs, indexed by skin id, along with their
 * unlocked state and the selected skin. After Awake it polls each frame until GameManager reports
 * a loaded save and SkinManager is ready. Then RestoreSkins copies the saved unlock and ad-watch
 * data onto each prefab's BlobValues, growing the saved arrays when there are more prefabs than
 * saved entries. Unlock, ad and selection methods write through to GameManager's saved state and
 * ask SkinManager to repaint the button. The unlock and ad methods also save. It supplies the
 * steam and light prefabs and repaintLimit that BlobBehaviour reads in Start.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BlobManager : MonoBehaviour
{
    public static BlobManager Instance;
    public GameObject[] Blobs;
    private GameObject selectedBlobPrefab;
    public int activeBlobId = 0;
    public float repaintLimit = 0.4f;

    
    [Header("ParticleSystemsPrefabs")]
    public GameObject steamPrefab;
    public GameObject lightPrefab;

    #region Singelton Initializer

    /// <summary>
    /// The first instance is kept. A duplicate destroys its own object and stops there.
    /// </summary>
    private void Awake()
    {
        // If there is not already an instance of BlobManager, set it to this.
        if (Instance == null)
        {
            Instance = this;
        }
        //If an instance already exists, destroy whatever this object is to enforce the singleton.
        else if (Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        //Set BlobManager to DontDestroyOnLoad so that it won't be destroyed when reloading our scene.
        DontDestroyOnLoad(gameObject);
        // Skins are restored only once the save and the skin UI are both ready.
        StartCoroutine(LoadGameWait());
    }

    #endregion

    public void RestoreSkins()
    {
        var selcetedBlobId = GameManager.Instance.SelectedSkinId;
        
        for (int i = 0; i < GameManager.Instance.OpenedSkins.Length; i++)
        {
            // Only unlocked entries are copied; false entries leave the prefab's flag as it is.
            if (GameManager.Instance.OpenedSkins[i]) {
                Blobs[i].GetComponent<BlobValues>().isAvilable = GameManager.Instance.OpenedSkins[i];
                GameManager.Instance.interfaceReference.GetComponent<SkinManager>().RepaintButton(i);
            }
        }

        // With 30 saved entries and 36 prefabs, both arrays are rebuilt with 36 slots, the extra
        // six locked and with zero ads watched.
        if (GameManager.Instance.OpenedSkins.Length < Blobs.Length)
        {
            //adding new skins if enough not enough data availble in saved bool array
            bool[] nameArray = new bool[Blobs.Length];
            
            for (int i = 0; i < GameManager.Instance.OpenedSkins.Length; i++)
            {
                nameArray[i] = GameManager.Instance.OpenedSkins[i];
            }
            
            GameManager.Instance.OpenedSkins = nameArray;
            //ads skins saving system
            int[] adsSkins = new int[Blobs.Length];

            for (int i = 0; i < GameManager.Instance.AdsSkinsWatched.Length; i++)
            {
                adsSkins[i] = GameManager.Instance.AdsSkinsWatched[i];
            }
            GameManager.Instance.AdsSkinsWatched = adsSkins;
        }

        for (int i = 0; i < GameManager.Instance.AdsSkinsWatched.Length; i++)
        {
            if (GameManager.Instance.AdsSkinsWatched[i] > 0)
            {
                // Replays each saved ad watch against the prefab: adsCount 3 with 2 watched leaves
                // 1, and reaching 0 unlocks the skin.
                for (int j = 0; j < GameManager.Instance.AdsSkinsWatched[i]; j++)
                {
                    BlobValues blobValues = Blobs[i].GetComponent<BlobValues>();

                    if (blobValues.adsCount > 0 &&
                        blobValues.openType == BlobValues.OpenType.Ads &&
                        !blobValues.isAvilable)
                        {
                        blobValues.adsCount--;
                        
                        if (blobValues.adsCount <= 0)
                        {
                            blobValues.isAvilable = true;
                            GameManager.Instance.interfaceReference.GetComponent<SkinManager>().RepaintButton(i);
                            
                            Debug.Log("restored skin with id : " + i);
                        }
                    }
                }
            }
        }
        
        GameManager.Instance.interfaceReference.GetComponent<SkinManager>().RepaintButton(selcetedBlobId);
        
        // DrakesCollected is the number of unlocked skins minus one.
        var drakesOpened = GameManager.Instance.OpenedSkins.Where(blob => blob == true).ToArray();
        
        GameManager.Instance.DrakesCollected = drakesOpened.Length - 1;
        GameManager.Instance.INCREMENT_DRAKES_ACHIEVEMENT();
    }

    public void UnlockAllSkins()
    {
        // Ids 0 to 35, so OpenedSkins and Blobs need at least 36 entries.
        UnlockBundleSkins(0,1,2,3,4,5,6,7,8,9,10,11,12,13,14,15,16,17,18,19,20,21,22,23,24,25,26,27,28,29,30,31,32,33,34,35);
    }
    
    public void Unlock_Color_Skins()
    {
        UnlockBundleSkins(1, 2, 3, 4, 5, 6);
    }

    public void UnlockBundleSkins(params int[] bundleNumbers)
    {
        for (int i = 0; i < bundleNumbers.Length; i++)
        {
            // Skins that are already open are skipped, so the achievement advances once per newly
            // unlocked skin; the game saves once after the loop.
            if (!GameManager.Instance.OpenedSkins[bundleNumbers[i]])
            {
                GameManager.Instance.OpenedSkins[bundleNumbers[i]] = true;
                Blobs[bundleNumbers[i]].GetComponent<BlobValues>().isAvilable = true;
                GameManager.Instance.INCREMENT_DRAKES_ACHIEVEMENT();
                GameManager.Instance.interfaceReference.GetComponent<SkinManager>().RepaintButton(bundleNumbers[i]);
            }
        }
        
        GameManager.Instance.SaveGame();
    }
    
    public void ActivateBlob(int id)
    {
       
        // A locked skin falls back to id 0, and that id is then written to GameManager and to the
        // upgrade stats.
        if (!Blobs[id].GetComponent<BlobValues>().isAvilable)
        {
            //if wrong blob id is passed, select default blob
            id = 0;
            Debug.Log("Dragon not avilable");
        }

        activeBlobId = id;
        selectedBlobPrefab = Blobs[id];
        GameManager.Instance.selectedBlobPrefab = selectedBlobPrefab;
        GameManager.Instance.SelectedSkinId = id;
        GameManager.Instance.upgradeManager.blobStats.SelectedBlobsIndex = id;
    }

    public void MakeAvilable(int id, bool state = true)
    {
        // Only acts on a skin not yet opened; the game is saved either way.
        if (!GameManager.Instance.OpenedSkins[id])
        {
            GameManager.Instance.OpenedSkins[id] = state;
            Blobs[id].GetComponent<BlobValues>().isAvilable = state;
            GameManager.Instance.interfaceReference.GetComponent<SkinManager>().RepaintButton(id);

            GameManager.Instance.INCREMENT_DRAKES_ACHIEVEMENT();
        }
        
        GameManager.Instance.SaveGame();
    }

    public bool BuyBlob(int id)
    {
        return true;
    }

    public int ShowAds(int id)
    {
        BlobValues blobValues = Blobs[id].GetComponent<BlobValues>();
        
        // An ad counts only for an ad-unlocked skin that is still locked and has ads remaining;
        // with 1 remaining it reaches 0 and unlocks. The remaining count is returned.
        if (blobValues.adsCount > 0 && blobValues.openType == BlobValues.OpenType.Ads && !blobValues.isAvilable)
        {
            
            GameManager.Instance.AdsSkinsWatched[id]++;

            blobValues.adsCount--;

            if (blobValues.adsCount <= 0)
            {
                blobValues.isAvilable = true;
            }
        }

        GameManager.Instance.SaveGame();
        
        return blobValues.adsCount;
    }

    public bool CheckIfAnyBlobAvailableToBuy()
    {
        int coins = GameManager.Instance.Coins;
        for (int i = 1; i < Blobs.Length; i++) //default blob excluded
        {
            var blobValue = Blobs[i].GetComponent<BlobValues>();
            // Returns true for the first locked, coin-priced skin whose cost is within the
            // player's coins.
            if (blobValue.openType == BlobValues.OpenType.Coin && !blobValue.isAvilable &&
                blobValue.cost <= coins)
            {
                return true;
            }
        }

        return false;
    }

    void OnApplicationQuit()
    {
        // Prefab assets changed in play mode keep those changes in the editor, so the unlocked
        // flags are cleared on exit.
        if (Application.isEditor)
        {
            for (int i = 0; i < Blobs.Length; i++)
            {
                Blobs[i].GetComponent<BlobValues>().isAvilable = false;
            }
        }

    }

    IEnumerator LoadGameWait()
    {
        // Polls for up to 10000 frames, then stops without restoring.
        for (int i = 0; i < 10000; i++)
        {
            if (GameManager.Instance.LoadedTheGameSuccessfully && GameManager.Instance.interfaceReference.GetComponent<SkinManager>().Ready)
            {
                RestoreSkins();
                
                yield break;
            }

            yield return new WaitForEndOfFrame();

        }
    }
}
