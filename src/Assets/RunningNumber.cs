/*
 * Moves current from startNumber to endNumber over 1/speed seconds, as long as Update is called
 * once per frame; e.g. speed 2 finishes in half a second.
 */
using UnityEngine;

public class RunningNumber
{
        public float startNumber;
        
        public float endNumber;

        float t = 0f;

        public float current;

        public float speed = 1.0f;

        public RunningNumber(float inStartNumber, float inEndNumber, float inSpeed = 1.0f)
        {
                this.startNumber = inStartNumber;
                this.endNumber = inEndNumber;
                this.speed = inSpeed;

                Reset();
        }

        public void Reset()
        {
                current = startNumber;
                t = 0;
        }

        public void StartRunning()
        {
                // Restarts the timing only; current keeps its value until the next Update.
                t = 0;
        }

        // Returns "true" if end is reached

        public bool Update()
        {
                // Lerp clamps t, so the call where t passes 1 already yields endNumber but returns
                // false; true comes on the following call.
                if (t < 1f)
                {
                        t += Time.deltaTime * speed;
                        current = Mathf.Lerp(startNumber, endNumber, t);
                }
                else
                {
                        current = endNumber;
                        return true;
                }

                return false;
        }
}
