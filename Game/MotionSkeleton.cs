/*
 * Wraps the SkeletonMotion native library in static methods that game code calls to run camera
 * motion tracking. Start opens native capture and sets the shared started flag. Nearly every query
 * checks that flag and returns a fixed default instead of calling native code while capture is
 * off. Each frame, Update sets the image rotation from the device orientation, lazily builds a
 * low- or high-resolution preview texture with a pinned pixel buffer, and hands both to the plugin
 * to fill. GetPreviewTexture returns the texture for the current mode, running Update first after
 * Start or a mode change. Stop ends capture and frees both pinned buffers.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;


public class MotionSkeleton
{

    /// <summary>
    /// Set by a successful Start and cleared by Stop; it gates texture creation, texture updates
    /// and most native queries.
    /// </summary>
    private static bool s_bInitDone = false;

    /// <summary>
    /// True selects the low-resolution preview and false the high one; EnableHighPreview flips it
    /// and Update and GetPreviewTexture read it.
    /// </summary>
    private static bool m_LowPreviewTexture = true;
    private static Texture2D m_LowTexture = null;
    /// <summary>
    /// Pixel buffer read from the low texture and pinned through m_LowPixelsHandle, so native code
    /// gets a fixed address to write into.
    /// </summary>
    private static Color[] m_LowPixels = null;
    /// <summary>
    /// Allocated only together with m_LowTexture, so ReleaseLowVideoCapture frees it only when that
    /// texture exists.
    /// </summary>
    private static GCHandle m_LowPixelsHandle;
    private static Texture2D m_HighTexture = null;
    private static Color[] m_HighPixels = null;
    private static GCHandle m_HighPixelsHandle;

    /// <summary>
    /// Set by Start and EnableHighPreview and cleared by Update; while it is set, GetPreviewTexture
    /// runs Update itself before returning.
    /// </summary>
    private static bool updtRequired = true;

    /// <summary>
    /// Raised from Update when the native texture update returns 1; it is not raised when no
    /// handler is attached.
    /// </summary>
    public static Action OnPreviewChanged;

    // PUBLIC static menbers

    public static bool isActive()
    {
        return s_bInitDone;
    }

    /// <summary>
    /// Returns false without touching native code if capture is already running, and also when the
    /// native start returns a negative value; in both cases the started flag stays as it was.
    /// </summary>
    public static bool Start()
    {
        if (s_bInitDone)
        {
            ShowPluginAlert("MotionSkeleton is already started");
            return false;
        }

        if (StartDeviceCapture() < 0)
        {
            return false;
        }

        s_bInitDone = true;
        updtRequired = true;

        ShowPluginAlert("MotionSkeleton started");

        return true;
    }

    /// <summary>
    /// Clears the started flag before stopping native capture, so later Update and UpdateTexture
    /// calls return early. The flag is always false by the return, so the result is always true,
    /// even if capture was never started.
    /// </summary>
    public static bool Stop()
    {
        s_bInitDone = false;

        StopDeviceCapture();

        ReleaseLowVideoCapture();
        ReleaseHighVideoCapture();

        ShowPluginAlert("MotionSkeleton stopped");

        return !s_bInitDone;
    }

    /// <summary>
    /// Example: EnableHighPreview(true) sets the low-preview flag to false and sends 1 to the
    /// plugin; passing false sends 0. The texture for the new mode is built on the next Update, and
    /// the other mode's texture is kept until Stop.
    /// </summary>
    public static void EnableHighPreview(bool state)
    {
        m_LowPreviewTexture = !state;
        _EnableHighPreview(m_LowPreviewTexture ? 0 : 1);
        updtRequired = true;
    }

    /// <summary>
    /// Does nothing until Start succeeds.
    /// </summary>
    public static void Update()
    {
        if (!s_bInitDone)
        {
            return;
        }

        // Only the two landscape orientations change the rotation setting; any other orientation
        // leaves the last value in place.
        if (Input.deviceOrientation == DeviceOrientation.LandscapeLeft)
        {
            _setRotate180(0);
        }
        else if (Input.deviceOrientation == DeviceOrientation.LandscapeRight)
        {
            _setRotate180(1);
        }

        // Cleared before texture creation, so GetPreviewTexture doesn't force another Update; a
        // texture whose native size isn't known yet is tried again on the next regular Update.
        updtRequired = false;

        // Textures are built lazily, only for the mode in use and only once; creation returns null
        // and leaves the field null while the plugin reports a size of zero or less.
        if (m_LowPreviewTexture && m_LowTexture == null)
        {
            CreateLowVideoCapture();
        }
        if (!m_LowPreviewTexture && m_HighTexture == null)
        {
            CreateHighVideoCapture();
        }

        if (m_LowPreviewTexture)
        {
            if (m_LowTexture != null)
            {
                // Passes the texture's native ID and the pinned buffer address so the plugin can
                // fill the frame; deltaTime is handed along as the time argument.
                UpdateTexture(m_LowTexture.GetNativeTextureID(), m_LowPixelsHandle.AddrOfPinnedObject(), m_LowTexture.width, m_LowTexture.height, Time.deltaTime);
            }
        }
        else
        {
            if (m_HighTexture != null)
            {
                UpdateTexture(m_HighTexture.GetNativeTextureID(), m_HighPixelsHandle.AddrOfPinnedObject(), m_HighTexture.width, m_HighTexture.height, Time.deltaTime);
            }
        }
    }

    /// <summary>
    /// Sizes the texture from the plugin's current output dimensions, then reads its pixels into a
    /// managed array and pins it. The handle stays allocated until ReleaseLowVideoCapture, which
    /// Stop calls.
    /// </summary>
    static Texture2D CreateLowVideoCapture()
    {
        if (!s_bInitDone)
        {
            ShowPluginAlert("MotionSkeleton MUST be started");
            return null;
        }

        // A size of zero or less means the plugin has no output yet; returning null here is what
        // lets Update retry on a later frame.
        if (_getOutputWidth() <= 0 || _getOutputHeight() <= 0)
        {
            return null;
        }

        m_LowTexture = new Texture2D(_getOutputWidth(), _getOutputHeight(), TextureFormat.ARGB32, false);

        m_LowTexture.filterMode = FilterMode.Bilinear;
        m_LowTexture.Apply();

        m_LowPixels = m_LowTexture.GetPixels();
        m_LowPixelsHandle = GCHandle.Alloc(m_LowPixels, GCHandleType.Pinned);

        return m_LowTexture;
    }

    static Texture2D CreateHighVideoCapture()
    {
        if (!s_bInitDone)
        {
            ShowPluginAlert("MotionSkeleton MUST be started");
            return null;
        }

        if (_getHighOutputWidth() <= 0 || _getHighOutputHeight() <= 0)
        {
            return null;
        }

        // Unlike the low texture, this one is created with the linear flag set and keeps the
        // default filter mode.
        m_HighTexture = new Texture2D(_getHighOutputWidth(), _getHighOutputHeight(), TextureFormat.ARGB32, false, true);
        m_HighTexture.Apply();

        m_HighPixels = m_HighTexture.GetPixels();
        m_HighPixelsHandle = GCHandle.Alloc(m_HighPixels, GCHandleType.Pinned);

        return m_HighTexture;
    }

    /// <summary>
    /// Frees the pinned handle and destroys the texture only when a texture exists, because the
    /// handle is allocated only alongside it; clearing both fields lets Update build a new
    /// texture after the next Start.
    /// </summary>
    static void ReleaseLowVideoCapture()
    {
        if (m_LowTexture != null)
        {
            m_LowPixelsHandle.Free();
            UnityEngine.Object.Destroy(m_LowTexture);
        }
        m_LowPixels = null;
        m_LowTexture = null;
    }

    static void ReleaseHighVideoCapture()
    {
        if (m_HighTexture != null)
        {
            m_HighPixelsHandle.Free();
            UnityEngine.Object.Destroy(m_HighTexture);
        }
        m_HighPixels = null;
        m_HighTexture = null;
    }

    /// <summary>
    /// Returns null while capture is stopped, and may still return null right after Start if the
    /// plugin hasn't reported an output size.
    /// </summary>
    public static Texture2D GetPreviewTexture()
    {
        if (!s_bInitDone)
        {
            ShowPluginAlert("MotionSkeleton MUST be started");
            return null;
        }

        if (updtRequired)
        {
            Update();
        }

        return m_LowPreviewTexture ? m_LowTexture : m_HighTexture;
    }

    /// <summary>
    /// Logs only in the Windows or macOS editor; on every other platform the message is dropped.
    /// </summary>
    public static void ShowPluginAlert(string message)
    {
        if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor)
        {
            Debug.Log(message);
            return;
        }
    }

    /// <summary>
    /// The position getters below return 0.5 while capture is stopped and the native value
    /// otherwise.
    /// </summary>
    public static float getBodyX()
    {
        if (!s_bInitDone)
        {
            return 0.5f;
        }
        return _getBodyX();
    }

    public static float getHeadX()
    {
        if (!s_bInitDone)
        {
            return 0.5f;
        }
        return _getHeadX();
    }

    public static float getHeadY()
    {
        if (!s_bInitDone)
        {
            return 0.5f;
        }
        return _getHeadY();
    }

    public static float getLHandX()
    {
        if (!s_bInitDone)
        {
            return 0.5f;
        }
        return _getLHandX();
    }

    public static float getLHandY()
    {
        if (!s_bInitDone)
        {
            return 0.5f;
        }
        return _getLHandY();
    }

    public static float getRHandX()
    {
        if (!s_bInitDone)
        {
            return 0.5f;
        }
        return _getRHandX();
    }

    public static float getRHandY()
    {
        if (!s_bInitDone)
        {
            return 0.5f;
        }
        return _getRHandY();
    }

    public static float getCaptureFPS()
    {
        if (!s_bInitDone)
        {
            return 0f;
        }
        return _getCaptureFPS();
    }

    private static int StartDeviceCapture()
    {
        return _StartDeviceCapture();
    }

    private static int StopDeviceCapture()
    {
        return _StopDeviceCapture();
    }

    public static void Reset()
    {
        _reset();
    }

    /// <summary>
    /// Unlike most queries, this one calls native code without checking the started flag.
    /// </summary>
    public static float getGlobalActivity()
    {
        return _getGlobalActivity();
    }

    /// <summary>
    /// The native call returns 1 when the frame changed, and only then is OnPreviewChanged raised.
    /// </summary>
    private static void UpdateTexture(int texId, IntPtr outcolors, int width, int height, float time)
    {
        if (!s_bInitDone)
        {
            return;
        }

        if (_UpdateTextureEx(texId, outcolors, width, height, time) == 1 && OnPreviewChanged != null)
        {
            OnPreviewChanged();
        }
    }

    private static void UpdateTexture(IntPtr outcolors, int width, int height, float time)
    {
        if (!s_bInitDone)
        {
            return;
        }

        if (_UpdateTexture(outcolors, width, height, time) == 1 && OnPreviewChanged != null)
        {
            OnPreviewChanged();
        }
    }

    /// <summary>
    /// Returns 0.25 while capture is stopped.
    /// </summary>
    public static float getWidth()
    {
        if (!s_bInitDone)
        {
            return 0.25f;
        }
        return _getWidth();
    }

    public static float getActBody(int duration)
    {
        if (!s_bInitDone)
        {
            return 0f;
        }
        return _getActBody(duration);
    }

    /// <summary>
    /// Returns the native value only when global activity is strictly greater than it. Example:
    /// value 0.3 with global 0.5 gives 0.3, and value 0.3 with global 0.2 gives 0.
    /// </summary>
    public static float getActBodyC(int duration)
    {
        if (!s_bInitDone)
        {
            return 0f;
        }
        float a = _getActBodyC(duration);
        if (getGlobalActivity() > a)
        {
            return a;
        }
        return 0f;
    }

    public static float getActRHandX(int duration)
    {
        if (!s_bInitDone)
        {
            return 0f;
        }
        return _getActRHandX(duration);
    }

    public static float getActRHandY(int duration)
    {
        if (!s_bInitDone)
        {
            return 0f;
        }
        return _getActRHandY(duration);
    }

    /// <summary>
    /// The int-returning activity queries return 0 while capture is stopped and pass the native
    /// result through otherwise.
    /// </summary>
    public static int getActisRHandUp(int duration)
    {
        if (!s_bInitDone)
        {
            return 0;
        }
        return _getActisRHandUp(duration);
    }

    public static float getActLHandX(int duration)
    {
        if (!s_bInitDone)
        {
            return 0f;
        }
        return _getActLHandX(duration);
    }

    public static float getActLHandY(int duration)
    {
        if (!s_bInitDone)
        {
            return 0f;
        }
        return _getActLHandY(duration);
    }

    public static int getActisLHandUp(int duration)
    {
        if (!s_bInitDone)
        {
            return 0;
        }
        return _getActisLHandUp(duration);
    }

    public static int getActisLHandLeft(int duration)
    {
        if (!s_bInitDone)
        {
            return 0;
        }
        return _getActisLHandLeft(duration);
    }

    public static int getActisRHandRight(int duration)
    {
        if (!s_bInitDone)
        {
            return 0;
        }
        return _getActisRHandRight(duration);
    }

    public static void setOutputDisplayType(int type)
    {
        _setOutputDisplayType(type);
    }

    /// <summary>
    /// Returns 0 while capture is stopped; otherwise returns the plugin's result, which
    /// updateHotSpot, removeHotSpot and testHotSpot take as their ID.
    /// </summary>
    public static int addHotSpot(float x1, float y1, float x2, float y2)
    {
        if (!s_bInitDone)
        {
            return 0;
        }
        return _addHotSpot(x1, y1, x2, y2);
    }

    public static bool updateHotSpot(int hotspotID, float x1, float y1, float x2, float y2)
    {
        if (!s_bInitDone)
        {
            return false;
        }
        // Only a native result of -1 counts as failure; any other value, including 0, gives true.
        return _updateHotSpot(hotspotID, x1, y1, x2, y2) == -1 ? false : true;
    }

    public static bool removeHotSpot(int hotspotID)
    {
        if (!s_bInitDone)
        {
            return false;
        }
        return _removeHotSpot(hotspotID) == -1 ? false : true;
    }

    public static float testHotSpot(int hotspotID)
    {
        if (!s_bInitDone)
        {
            return 0f;
        }
        return _testHotSpot(hotspotID);
    }

    /// <summary>
    /// The bound getters call native code directly, without checking the started flag.
    /// </summary>
    public static float getBoundX1()
    {
        return _getBoundX1();
    }

    public static float getBoundX2()
    {
        return _getBoundX2();
    }

    public static float getBoundY1()
    {
        return _getBoundY1();
    }

    public static float getBoundY2()
    {
        return _getBoundY2();
    }

    #region DllImport

    /// <summary>
    /// Every entry point below binds to the SkeletonMotion native library, so each method name must
    /// match a symbol that library exports.
    /// </summary>
    [DllImport("SkeletonMotion")]
    extern private static float _getBodyX();

    [DllImport("SkeletonMotion")]
    extern private static float _getHeadX();

    [DllImport("SkeletonMotion")]
    extern private static float _getHeadY();

    [DllImport("SkeletonMotion")]
    extern private static float _getRHandX();

    [DllImport("SkeletonMotion")]
    extern private static float _getRHandY();

    [DllImport("SkeletonMotion")]
    extern private static float _getLHandX();

    [DllImport("SkeletonMotion")]
    extern private static float _getLHandY();

    [DllImport("SkeletonMotion")]
    extern private static float _getCaptureFPS();

    [DllImport("SkeletonMotion")]
    extern private static int _StartDeviceCapture();

    [DllImport("SkeletonMotion")]
    extern private static int _StopDeviceCapture();

    [DllImport("SkeletonMotion")]
    extern private static int _UpdateTexture(IntPtr outcolors, int width, int height, float time);

    [DllImport("SkeletonMotion")]
    extern private static int _UpdateTextureEx(int texId, IntPtr outcolors, int width, int height, float time);

    [DllImport("SkeletonMotion")]
    extern private static int _getOutputWidth();

    [DllImport("SkeletonMotion")]
    extern private static int _getOutputHeight();

    [DllImport("SkeletonMotion")]
    extern private static int _getHighOutputWidth();

    [DllImport("SkeletonMotion")]
    extern private static int _getHighOutputHeight();

    [DllImport("SkeletonMotion")]
    extern private static void _EnableHighPreview(int state);

    [DllImport("SkeletonMotion")]
    extern private static float _getWidth();

    [DllImport("SkeletonMotion")]
    extern private static float _getActBody(int duration);

    [DllImport("SkeletonMotion")]
    extern private static float _getActBodyC(int duration);

    [DllImport("SkeletonMotion")]
    extern private static float _getActRHandX(int duration);

    [DllImport("SkeletonMotion")]
    extern private static float _getActRHandY(int duration);

    [DllImport("SkeletonMotion")]
    extern private static int _getActisRHandUp(int duration);

    [DllImport("SkeletonMotion")]
    extern private static float _getActLHandX(int duration);

    [DllImport("SkeletonMotion")]
    extern private static float _getActLHandY(int duration);

    [DllImport("SkeletonMotion")]
    extern private static int _getActisLHandUp(int duration);

    [DllImport("SkeletonMotion")]
    extern public static int _getActisRHandRight(int duration);

    [DllImport("SkeletonMotion")]
    extern public static int _getActisLHandLeft(int duration);

    [DllImport("SkeletonMotion")]
    extern public static void _reset();

    [DllImport("SkeletonMotion")]
    extern public static float _getGlobalActivity();

    [DllImport("SkeletonMotion")]
    extern private static int _addHotSpot(float x1, float y1, float x2, float y2);

    [DllImport("SkeletonMotion")]
    extern private static int _updateHotSpot(int hotspotID, float x1, float y1, float x2, float y2);

    [DllImport("SkeletonMotion")]
    extern private static int _removeHotSpot(int hotspotID);

    [DllImport("SkeletonMotion")]
    extern private static float _testHotSpot(int hotspotID);

    [DllImport("SkeletonMotion")]
    extern private static void _setOutputDisplayType(int type);

    [DllImport("SkeletonMotion")]
    extern private static void _setRotate180(int rotate);

    [DllImport("SkeletonMotion")]
    extern private static float _getBoundX1();
    [DllImport("SkeletonMotion")]
    extern private static float _getBoundX2();
    [DllImport("SkeletonMotion")]
    extern private static float _getBoundY1();
    [DllImport("SkeletonMotion")]
    extern private static float _getBoundY2();
    #endregion


}
