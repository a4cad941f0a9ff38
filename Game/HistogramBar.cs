/*
 * Animated bar for a progress chart. SetValue stores a Sample, shows or hides the bar, and either
 * jumps to the final state or starts an interpolation that Update advances each frame.
 * SampleHistogram moves every child UITweener by hand, since CheckTweeners disables them. It also
 * writes the label, as a plain number or as hours:minutes when the sample is flagged active.
 * SetSprites swaps the bar sprite and samples again.
 */
using UnityEngine;
using GameCore;

public class HistogramBar : MonoBehaviour
{
    private UITweener[] Tweeners;   // Lista con los TweenScale que componen la barra
    private UILabel ValueLabel;     // Label que muestra el valor
    public UISlicedSprite Sprite;   // Sprite que muestra el grafico
    private UILocalize LocalizationLabel;       // Componente que maneja la localizacion
    /// <summary>
    /// Holds a large starting number until SetValue assigns the sample's X.
    /// </summary>
    private int CurrentValue = 99999;           // Valor entero (en codigo)
    private float CurrentInterpolationValue;    // Factor de interpolacion usado para el grafico y la cifra
    /// <summary>
    /// Interpolation units per second, so a full 0-to-1 animation lasts 0.5 s.
    /// </summary>
    private float MaximumScaleStepSpeed = 2.0f; // Velocidad de crecimiento/decrecimiento
    /// <summary>
    /// X divided by Y of the last sample; the tweeners are sampled at this fraction of their range.
    /// </summary>
    private float ZeroToMaxRatio = 1.0f;        // Ratio con el que recalcular la interpolacion
    private bool ShouldTweenValue = false;      // Si el valor se debe interpolar
    private Sample InternalHistogramData;       // Datos con los que se ha calculado el grafico

    // Propiedades -------------------------------------------------------------------------------------------------

    // Entero que devuelve el valor
    public int Value
    {
        get { return CurrentValue; }
        set { CurrentValue = value; }
    }
    // ------------------------------------------------------------------------------------------------- Propiedades //

    // Metodos de implementacion --------------------------------------------------------------------------------

    private void Awake()
    {
        ValueLabel = GetComponentInChildren<UILabel>();
        LocalizationLabel = GetComponentInChildren<UILocalize>();
        CheckTweeners();
    }

    private void Start()
    {
        CheckTweeners();
    }

    private void OnEnable()
    {
        CheckTweeners();
    }

    // Actualizacion de los factores de interpolacion y paso a SampleHistogram
    private void Update()
    {
        if (ShouldTweenValue)
        {
            // Clamping at 1 ends the animation with one last sample taken at exactly the final
            // state.
            CurrentInterpolationValue += (Time.deltaTime * MaximumScaleStepSpeed);
            if (CurrentInterpolationValue >= 1.0f)
            {
                CurrentInterpolationValue = 1.0f;
                ShouldTweenValue = false;
            }
            SampleHistogram();
        }
    }

    public void SetActive(bool Active)
    {
        ValueLabel.enabled = Active;
        if (Sprite)
            Sprite.gameObject.SetActive(Active);
    }
    // -------------------------------------------------------------------------------------------- Metodos de implementacion //

    // Recepcion de valores y puesta en marcha de la interpolacion
    public void SetValue(Sample CurrentValue, bool ShouldTweenValue)
    {
        InternalHistogramData = CurrentValue;
        // Samples with X of 0 or less hide the bar and leave the previous ratio, value and
        // interpolation as they were.
        SetActive(CurrentValue.Value > 0);
        if (CurrentValue.Value > 0)
        {
            // For example, X = 30 and Y = 120 give 0.25, so the bar grows to a quarter of its
            // tween range.
            ZeroToMaxRatio = (float)CurrentValue.Value / (float)CurrentValue.Maximum;
            Value = CurrentValue.Value;
            this.ShouldTweenValue = ShouldTweenValue;
            // Without tweening, the bar is drawn at its final value straight away.
            CurrentInterpolationValue = ShouldTweenValue ? 0.0f : 1.0f;
            SampleHistogram();
        }
    }

    // Metodo de actualizacion de la label
    public void SetLocalization(string Localization)
    {
        LocalizationLabel.key = Localization;
        LocalizationLabel.Localize();
    }

    // Metodo para poner el SpriteName que se va a mostrar
    public void SetSprites(string SpriteGroupName)
    {
        if (Sprite)
        {
            Sprite.spriteName = "Menu_Histogram" + SpriteGroupName;
            TweenScale Scaler = Sprite.gameObject.GetComponent<TweenScale>();
            // Si estaba, ajustamos la interpolacion para que la base sea siempre el tamaño del sprite
            if (Scaler)
            {
                // Setting from and to to the same x keeps the width fixed, so only the other axes
                // animate.
                Scaler.from.x = Sprite.GetAtlasSprite().outer.width;
                Scaler.to.x = Sprite.GetAtlasSprite().outer.width;
            }
            // La tweenscale es relativa al tamaño original del sprite
            Sprite.MakePixelPerfect();
            SampleHistogram();
        }
    }

    public Sample GetHistogramValue()
    {
        return InternalHistogramData;
    }

    // Metodo para la actualizacion de la lista de TweenScales y el Label
    private void SampleHistogram()
    {
        // Halfway through an animation with a ratio of 0.25, the tweeners sample at 0.125 and the
        // label shows half the value.
        float InterpValue = CurrentInterpolationValue * ZeroToMaxRatio;
        if (Tweeners != null)
        {
            for (int i = 0; i < Tweeners.Length; i++)
            {
                Tweeners[i].Sample(InterpValue, false);
            }
        }

        if (ValueLabel)
        {
            // Adding 0.5 before the cast rounds to the nearest integer for non-negative values.
            int ValueToDisplay = (int)(CurrentValue * CurrentInterpolationValue + 0.5f);
            if (!InternalHistogramData.IsDuration)
            {
                ValueLabel.text = string.Format("{0:#,0}", ValueToDisplay);
            }
            else
            {
                int IntValue = ValueToDisplay;
                // Duration samples are treated as seconds: 5430 gives 1 hour and 30 minutes, and the
                // remaining 30 seconds are dropped.
                int Hours = IntValue / 3600;
                IntValue -= Hours * 3600;
                int Minutes = IntValue / 60;
                IntValue -= Minutes * 60;
                ValueLabel.text = string.Format("{0:#,0}", Hours) + ":" + string.Format("{0:0,0}", (Minutes));
            }
        }

    }

    // Metodo de lectura de los UITweener, que quedan desactivados para controlarlos desde aqui
    private void CheckTweeners()
    {
        // Runs only once, so the calls from Start and OnEnable return early. Disabled tweeners
        // don't play by themselves, so only SampleHistogram moves them.
        if (Tweeners == null)
        {
            Tweeners = GetComponentsInChildren<UITweener>();
            for (int i = 0; i < Tweeners.Length; i++)
            {
                Tweeners[i].enabled = false;
            }
        }
    }
}
