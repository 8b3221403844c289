/*
 * Spins every listed transform about rotationFactor at a base speed of 60; setting Istriggered
 * bumps the speed to 1000, and it then eases back toward 60 by 5% of the gap per physics step.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LD40
{
    public class Rotation : MonoBehaviour
    {
        private float baseRotationSpeed = 60f;
        private float currentRotationSpeed = 60f;
        private float maxRotationSpeed = 1000f;
        public Vector3 rotationFactor;
        [HideInInspector]
        public bool Istriggered;
        
        public List<Transform> listObjectsToRotate;
        
        private void FixedUpdate()
        {
            if (Istriggered)
            {
                this.currentRotationSpeed = this.maxRotationSpeed;
                // The flag is cleared on the same step, so each trigger produces a single burst.
                this.Istriggered = false;
            }
            foreach (Transform value in this.listObjectsToRotate)
            {
                value.Rotate(rotationFactor * currentRotationSpeed * Time.deltaTime);
            }
            currentRotationSpeed = Mathf.Lerp(this.currentRotationSpeed, this.baseRotationSpeed, 0.05f);
        }
    }
}
