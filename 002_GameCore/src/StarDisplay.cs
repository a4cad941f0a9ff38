using UnityEngine;

public class StarDisplay : MonoBehaviour
{
	public void SetScoreCoefficient(float coefficient) { throw new System.NotImplementedException(); }
}
