/*
 * Stretches the blade vertically each frame to the curve's value at animTime, which Actor sets.
 */
using UnityEngine;

public class BladeAnimator : MonoBehaviour
{
   public AnimationCurve animCurve;
   public Transform blade;
   public SpriteRenderer bladeRenderer;
   
   public float animTime;
   
   void Start()
   {
      
   }

   void LateUpdate()
   {
      blade.transform.localScale = new Vector3(1, animCurve.Evaluate(animTime), 1);
   }
}
