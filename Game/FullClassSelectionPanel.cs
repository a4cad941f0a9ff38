/*
 * Carousel of class packs for the short or long class page chosen earlier. On enable, the title
 * follows the ClassType bits in SessionState. InitializeElementList builds a sorted list of
 * package IDs with a StoreButton entry at the end, and SetButton maps carousel slots onto that
 * list. The buttons send back ClassSelected or GoToStore, and both are ignored unless the carousel
 * is WAITING. A chosen pack with all tracks ready starts a full-class session; otherwise a
 * download query is shown, and its callback reads the pack at CurrentIndex again.
 */
using UnityEngine;
using System.Collections.Generic;
using GameCore;

public class FullClassSelectionPanel : CarouselBase 
{
    // Propiedades ------------------------------------------------------------------------------------------------
    private List<string> ElementList = new List<string>();
    // ------------------------------------------------------------------------------------------------ Propiedades //

    // Overrides --------------------------------------------------------------------------------------------------

    protected override void Awake()
    {
        base.Awake();
    }

    // Metodo que elige el titulo segun el tipo de clase y actualiza el menu
    protected override void OnEnable()
    {        
        // Bit 1 marks a short class, so types 1 (short) and 3 (custom) get the short title and
        // type 2 gets the long one.
        if ((Singleton<SessionState>.Instance.ClassType & 1) != 0)
        {
            TitleLocKey = "MENU_FULL_SHORT";
        }
        else
        {
            TitleLocKey = "MENU_FULL_LONG";
        }
        base.OnEnable();
        UpdateMenu(0);
    }

    private void OnDisable()
    {
        StopCarousel();
    }

    // Metodo que rellena ElementList con los PackageID de cada package que se debe de mostrar
    protected override void InitializeElementList()
    {
        ElementList.Clear();
        int Index = 0;
        // Each viable pack is inserted at the position FindIndexInList finds among the entries
        // already placed, which amounts to an insertion sort: preinstalled packs first, then
        // higher category values, then names in compare order within a category.
        foreach (var item in Singleton<StoreManager>.Instance.Packages)
        {
            Index = IsPackageViable(item.Value);
            if (Index > -1)
            {
                ElementList.Insert(Index, item.Key);
            }
        }
        // Añadimos el elemento del store
        ElementList.Add("StoreButton");
    }

    // Vale con llamar al ElementList.Count en este elemento
    protected override int GetElementCount()
    {
        return ElementList.Count;
    }

    // Metodo para poner los nombres en sus visores o para actualizar lo que sea que haya que actualizar en ButtonIndex
    // CurrentElement es el elemento con visibilidad en la lista de elementos
    // Dado que ElementList no tiene repeticiones ni huecos pues nos vale también
    protected override void SetButton(int ButtonIndex, int CurrentElement)
    {
        // Any slot without a matching element, whether its index is negative or past the end, gets
        // the "xxx" ID, which hides that button.
        if (Buttons != null)
        {
            if (Buttons.Length > ButtonIndex && ElementList != null)
            {
                if (ElementList.Count > CurrentElement && CurrentElement >= 0)
                {
                    ((FullClassSelectionButton)Buttons[ButtonIndex]).SetProductID(ElementList[CurrentElement]);
                    return;
                }
            }
        }
        ((FullClassSelectionButton)Buttons[ButtonIndex]).SetProductID("xxx");
    }

    // Metodo invocado cuando se cambia de estado (i.e. Setup)
    protected override void OnStateChanged()
    {
        base.OnStateChanged();
    }
    // -------------------------------------------------------------------------------------------------Overrides //

    int IsPackageViable(Package PackageToTest)
    {
        // Returns the insertion index for a pack that should be listed, or -1 when it should not.
        int Index = -1;
        StoreManager.PackageStatus PackageStatus = Singleton<StoreManager>.Instance.GetPackageState(PackageToTest.StoreProductID);

        bool GoodState = (PackageStatus == StoreManager.PackageStatus.OWNED ||
            PackageStatus == StoreManager.PackageStatus.AVAILABLE || 
            PackageStatus == StoreManager.PackageStatus.CONSUMED);
        // Complete packs never appear. Owned, available or consumed packs appear when their track
        // count fits the class: at most ClassSize tracks for bit 1, and more than ClassSize for
        // bit 2. With ClassSize 5, a 5-track pack is short and a 6-track pack is long.
        if (PackageToTest.Style != Package.PackageStyle.COMPLETEPACK && GoodState)
        {
            if ((((Singleton<SessionState>.Instance.ClassType & 1) != 0) && (PackageToTest.Tracks.Count <= Singleton<SessionState>.Instance.ClassSize))
              || (((Singleton<SessionState>.Instance.ClassType & 2) != 0) && (PackageToTest.Tracks.Count > Singleton<SessionState>.Instance.ClassSize)))
            {
                Index = FindIndexInList(PackageToTest.StoreProductID);
            }
        }
        return Index;
    }

    int FindIndexInList(string ProductID)
    {
        // Defaults to the list's end, so a pack that sorts after every placed entry is appended.
        int Index = ElementList.Count;
        for (int i = 0; i < ElementList.Count; i++)
        {
            if (IsFirstPackageBefore(ProductID, ElementList[i]))
            {
                Index = i;
                break;
            }
        }
        return Index;
    }

    /// <summary>
    /// Returns true when the first pack should come first. A preinstalled first pack always goes
    /// ahead. A non-preinstalled pack goes ahead of another non-preinstalled pack with a lower
    /// Category value, or with the same category and a Name that compares lower. In every other
    /// case the result is false.
    /// </summary>
    bool IsFirstPackageBefore(string FirstProductID, string SecondProductID)
    {
        bool Result = false;

        Package FirstPackage = Singleton<StoreManager>.Instance.Packages[FirstProductID];
        Package SecondPackage = Singleton<StoreManager>.Instance.Packages[SecondProductID];
        if (FirstPackage && SecondPackage)
        {
            if (FirstPackage.PreInstall)
            {
                Result = true;
            }
            else
            {
                if (!SecondPackage.PreInstall)
                {
                    if (FirstPackage.Category > SecondPackage.Category)
                    {
                        Result = true;
                    }
                    else if (FirstPackage.Category == SecondPackage.Category)
                    {
                        if (FirstPackage.Name.CompareTo(SecondPackage.Name) < 0)
                        {
                            Result = true;
                        }
                    }
                }
            }
        }
        return Result;
    }

    void GoToStore()
    {
        // Para que no pueda entrar en el transitioning va tener que estar en estado Waiting = 0
        if (carouselState != CarouselState.NORMAL)
        {
            return;
        }
        if (Singleton<BillingManager>.Instance.IsOnline)
        {
            GameObject uiMenu = GameObject.FindGameObjectWithTag("MenuPanel");
            if (uiMenu)
            {
                uiMenu.SendMessage("GoToNextPage", "MenuShop");
            }
        }
        else
        {
            MessageBoxData msgData = new MessageBoxData();
            msgData.AssociatedMessage = "MENU_STORE_DISABLED";
            msgData.ButtonState = Kind.OK;
            MessageBox.DisplayMessageBox(msgData);
        }
    }

    void ClassSelected(string PackageID)
    {
        if (carouselState != CarouselState.NORMAL)
        {
            return;
        }
        // The pack is taken from CurrentIndex, not from the PackageID argument.
        Package PackageToTest = Singleton<StoreManager>.Instance.Packages[ElementList[SelectedButtonIndex]];
        bool TracksAreInstalled = CheckTracksInstalled(PackageToTest);

        if (TracksAreInstalled)
        {
            Singleton<GameController>.Instance.CurrentTier = Tier.Class;
            Singleton<GameController>.Instance.SelectedMode = Mode.FULL_CLASS;
            Singleton<GameController>.Instance.PackageID = ElementList[SelectedButtonIndex];
            Singleton<GameController>.Instance.FirstTrackIndex = 0;
            Singleton<GameController>.Instance.SessionLength = 0.0f;
            for (int i = 0; i < PackageToTest.Tracks.Count; i++)
            {
                Singleton<GameController>.Instance.SessionLength += PackageToTest.Tracks[i].LengthSec;
            }
            // Duration is the summed track length minus 10 seconds: tracks of 180, 200 and 220
            // seconds give 590.
            Singleton<GameController>.Instance.SessionLength -= 10;

            GoToNextPage("MenuInstantClassStarting");
        }
        else
        {
			MessageBoxData msgData = new MessageBoxData();
			msgData.ButtonState = Kind.OKCANCEL;
			msgData.AssociatedMessage = "MENU_FULL_DOWNLOAD_QUERY";
            // Removed again in OnMessageBoxDownloadResult for either answer.
            MessageBox.OnMessageBoxResult += OnMessageBoxDownloadResult;
            MessageBox.DisplayMessageBox(msgData);
        }
    }

    bool CheckTracksInstalled(Package PackageToTest)
    {
        bool AllInstalled = true;
        for (int i = 0; i < PackageToTest.Tracks.Count; i++)
        {
            AllInstalled = AllInstalled && (PackageToTest.Tracks[i].Status == TrackData.DownloadStatus.INSTALLED || PackageToTest.Tracks[i].Status == TrackData.DownloadStatus.PENDING || PackageToTest.Tracks[i].Status == TrackData.DownloadStatus.AVAILABLE);
        }
        return AllInstalled;
    }

    void OnMessageBoxDownloadResult(Status Result)
    {
        if (Result == Status.OK)
        {
            // The pack is looked up by CurrentIndex when the box answers, so this relies on the
            // carousel still showing the same element as in ClassSelected.
            Package correspondingPackage = Singleton<StoreManager>.Instance.Packages[ElementList[SelectedButtonIndex]];
            for (int i = 0; i < correspondingPackage.Tracks.Count; i++)
            {
                if (correspondingPackage.Tracks[i].Status != TrackData.DownloadStatus.INSTALLED && correspondingPackage.Tracks[i].Status != TrackData.DownloadStatus.PENDING)
                {
                    Singleton<DownloadManager>.Instance.CheckAndDownloadTrack(correspondingPackage.Tracks[i]);
                }
            }
        }
        MessageBox.OnMessageBoxResult -= OnMessageBoxDownloadResult;
    }
}
