// Stands in for the NGUI UI library (not the real one): UIFont, the font a UILabel is drawn with
// (a component on a font prefab).
using UnityEngine;

public class UIFont : MonoBehaviour
{
}
