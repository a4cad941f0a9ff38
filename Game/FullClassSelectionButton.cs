/*
 * Carousel button that shows either one pack or a store entry. SetProductID, or
 * SetPackIDFromCategory through it, decides what is shown, fills the title label and picks a cover
 * sprite. When the button is clicked in the centre, CenterButtonClicked turns that choice into the
 * message and argument the carousel sends. If the title label and background are not assigned,
 * they are found among the children by name.
 */
using UnityEngine;
using GameCore;

public class FullClassSelectionButton : CarouselButton 
{
    public UILabel PackageNameFirst;
    private UISprite SpriteBackground;
    private string CurrentPackageID = "";
    /// <summary>
    /// Stays null for the store entry and for a hidden button, which is how CenterButtonClicked
    /// tells a pack from the store.
    /// </summary>
    private Package CurrentPackage = null;

    // Overrides -----------------------------------------------------------------------------------------------------

    // Metodo de lectura de referencias UI y logica inicial
    protected override void Awake()
    {
        base.Awake();
        CheckElements();
    }

    // Metodo invocado cuando el elemento es pinchado y esta en posicion central
    protected override void CenterButtonClicked()
    {
        // The selection panels handle both messages, ClassSelected with the pack's store product
        // ID and GoToStore with no argument.
        if (CurrentPackage != null)
        {
            VariableToSend = CurrentPackage.StoreProductID;
            MessageToSend = "ClassSelected";
        }
        else
        {
            VariableToSend = string.Empty;
            MessageToSend = "GoToStore";
        }

    }
    // -------------------------------------------------------------------------------------------------- Overrides //

    void CheckElements()
    {
        if (!SpriteBackground)
        {
            // Only children named Background and TitleLabel are taken, and if several match, the
            // last one found wins.
            UISprite[] SpiteArray;
            SpiteArray = this.GetComponentsInChildren<UISprite>();
            for (int i = 0; i < SpiteArray.Length; i++)
            {
                if (SpiteArray[i].gameObject.name == "Background") SpriteBackground = SpiteArray[i];
            }
        }

        if (!PackageNameFirst)
        {
            UILabel[] LabelArray;
            LabelArray = this.GetComponentsInChildren<UILabel>();
            for (int i = 0; i < LabelArray.Length; i++)
            {
                if (LabelArray[i].name == "TitleLabel") PackageNameFirst = LabelArray[i];
            }
        }
    }

    public void SetPackIDFromCategory(Package.PackageCategory NewCategory)
    {
        // Takes the first pack that is not preinstalled, has the given category and has more
        // tracks than the class size; the enumeration order of Packages decides among several
        // matches. If none matches, SetProductID is not called and CurrentPackage stays null.
        CurrentPackageID = string.Empty;
        CurrentPackage = null;
        foreach (var item in Singleton<StoreManager>.Instance.Packages)
        {
            if (!item.Value.PreInstall)
            {
                if (item.Value.Category == NewCategory)
                {
                    if (item.Value.Tracks.Count > Singleton<SessionState>.Instance.ClassSize)
                    {
                        SetProductID(item.Key);
                        break;
                    }
                }
            }
        }
    }

    public void SetProductID(string ProductID)
    {
        CurrentPackage = null;
        // The "xxx" ID hides the button and leaves CurrentPackage null.
        if (ProductID == "xxx")
        {
            this.gameObject.SetActive(false);
            return;
        }
        else
        {
            this.gameObject.SetActive(true);    
        }

        if (ProductID != "StoreButton")
        {
            CurrentPackageID = ProductID;
            CurrentPackage = Singleton<StoreManager>.Instance.Packages[CurrentPackageID];
            if (PackageNameFirst)
            {
                PackageNameFirst.text = Localization.instance.Get(CurrentPackage.ClassTitle);
            }
            if (SpriteBackground != null)
            {
                // Complete packs use the complete-pack cover, and other packs build the name from
                // their category. A CORE pack gets Store_Cover_CoreCrunchPack, CARDIO gets
                // Store_Cover_CardioPartyPack, and any other category gets
                // Store_Cover_BangingBodyPack. Preinstalled packs get Store_Cover_StarterClass.
                string SpriteName = "Store_Cover_CompletePack";
                if (CurrentPackage.Style != Package.PackageStyle.COMPLETEPACK)
                {
                    if (!CurrentPackage.PreInstall)
                    {
                        SpriteName = "BangingBody";
                        if (CurrentPackage.Category == Package.PackageCategory.CORE)
                            SpriteName = "CoreCrunch";
                        else if (CurrentPackage.Category == Package.PackageCategory.CARDIO)
                            SpriteName = "CardioParty";
                        SpriteName += "Pack";
                    }
                    else
                    {
                        SpriteName = "StarterClass";
                    }
                    SpriteName = "Store_Cover_" + SpriteName;
                }
                SpriteBackground.spriteName = SpriteName;
            }
        }
        else
        {
            if (PackageNameFirst)
            {
                PackageNameFirst.text = Localization.instance.Get("MENU_FULL_GET_MORE");
            }
            if (SpriteBackground != null)
            {
                SpriteBackground.spriteName = "Store_Cover_GetMorePack";
            }
        }

    }

    public bool PackageBought()
    {
        // Queries the store by the current package's product ID; no package is not bought.
        bool bought = CurrentPackage != null && Singleton<StoreManager>.Instance.IsAlbumOwned(CurrentPackage.StoreProductID);

        return bought;
    }
}
