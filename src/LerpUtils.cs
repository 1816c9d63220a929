/*
 * Coroutines that ease a transform's position, local position or scale, or a CanvasGroup's alpha,
 * from its current value to a target. Each waits for its delay where it has one. Then, each frame,
 * it sets the value from the curve evaluated at progress and adds deltaTime/duration to progress.
 * It finally snaps to the target, so the end value is exact whatever the curve ends at.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class LerpUtils
{
    public static IEnumerator LerpPosition(float delay, Transform transform, Vector2 targetPosition, float duration, AnimationCurve curve)
    {
        yield return new WaitForSeconds(delay);

        float progress = 0f;

        // The start is read after the delay, so any movement during the wait becomes the starting
        // point.
        Vector3 startPosition = transform.position;

        // With duration 0.5 at 60 fps, progress grows by about 0.033 per frame and ends after
        // about 30 frames. A duration of 0 makes each step infinite, so only one frame runs.
        while (progress < 1f)
        {
            // The Vector2 result sets z to 0 when it is assigned to the position.
            transform.position = Vector2.Lerp(startPosition, targetPosition, curve.Evaluate(progress));

            progress += Time.deltaTime / duration;

            yield return new WaitForEndOfFrame();
        }

        transform.position = targetPosition;
    }

    public static IEnumerator LerpLocalPosition(float delay, Transform transform, Vector2 targetPosition, float duration, AnimationCurve curve)
    {
        yield return new WaitForSeconds(delay);

        float progress = 0f;

        Vector3 startPosition = transform.localPosition;

        while (progress < 1f)
        {
            transform.localPosition = Vector2.Lerp(startPosition, targetPosition, curve.Evaluate(progress));

            progress += Time.deltaTime / duration;

            yield return new WaitForEndOfFrame();
        }
        
        transform.localPosition = targetPosition;
    }
    
    /// <summary>
    /// Unlike the others this has no delay, so it starts from the alpha at the moment of the call.
    /// </summary>
    public static IEnumerator LerpAlpha(CanvasGroup canvasGroup, float targetAlpha, float duration, AnimationCurve curve)
    {
        float progress = 0f;
        
        float startAlpha = canvasGroup.alpha;
        
        while (progress < 1f)
        {
            canvasGroup.alpha = Mathf.Lerp(startAlpha, targetAlpha, curve.Evaluate(progress));

            progress += Time.deltaTime /  duration;
            
            yield return new WaitForEndOfFrame();
        }

        canvasGroup.alpha = targetAlpha;
    }

    public static IEnumerator LerpScale(float delay, Transform transform, Vector2 targetScale, float duration, AnimationCurve curve)
    {
        yield return new WaitForSeconds(delay);

        float progress = 0f;
        
        Vector3 startScale = transform.localScale;
        
        while (progress < 1f)
        {
            transform.localScale = Vector2.Lerp(startScale, targetScale, curve.Evaluate(progress));

            progress += Time.deltaTime /  duration;
            
            yield return new WaitForEndOfFrame();
        }

        transform.localScale = targetScale;
    }
}
