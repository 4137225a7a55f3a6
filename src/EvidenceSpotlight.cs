using DG.Tweening;
using UnityEngine;

public class EvidenceSpotlight : MonoBehaviour
{
        public Camera arkitCamera;
        public float maxScreenPortion = 0.6f;
        public float spotlightDuration = 4f;
        public float rotationSpeed = 0.5f;

        public Transform rotator;
        public LayerMask itemLayerMask;

        [Header("Debugging")]
        public GameObject obj1;
        public GameObject obj2;
        public GameObject obj3;

        bool isShowcasing =false;
        Tweener rotTweener;
        GameObject spotlightItem;
        Coroutine stoppingCoroutine;

        [ContextMenu("TestObj 1")]
        public void TestObj1()
        {
                SpotlightItem(obj1);
        }

        [ContextMenu("TestObj 2")]
        public void TestObj2()
        {
                SpotlightItem(obj2);
        }

        [ContextMenu("TestObj 3")]
        public void TestObj3()
        {
                SpotlightItem(obj3);
        }

        public void SpotlightItem(GameObject item)
        {
                // if it already was spotlighting something, end it
                if (isShowcasing)
                {
                        // Cancels the previous timer so it can't end the new spotlight.
                        StopCoroutine(stoppingCoroutine);
                        EndSpotlight();
                }

                isShowcasing = true;

                // Put item into rotator parent
                spotlightItem = Instantiate(item, rotator);
                Transform itemTransform = spotlightItem.transform;

                // Set the layer of the item to be visible on the scene camera
                itemTransform.gameObject.layer = Mathf.RoundToInt(Mathf.Log(itemLayerMask.value, 2));

                // Resize prop so it matches the console's max screen portion
                float maxTargetWidth = arkitCamera.orthographicSize * maxScreenPortion;

                BoxCollider bc = itemTransform.GetComponent<BoxCollider>();

                Vector3 propSize = bc.size;
                Vector3 propScale = itemTransform.localScale;

                float biggestProportion = float.MaxValue;

                // Try X growth
                float thisProportion = maxTargetWidth / propSize.x;
                // Picks the smaller ratio, so the larger of the X and Z sizes fills the target
                // width as the prop turns.
                biggestProportion = thisProportion < biggestProportion ? thisProportion : biggestProportion;

                // Try Z growth
                thisProportion = maxTargetWidth / propSize.z;
                biggestProportion = thisProportion < biggestProportion ? thisProportion : biggestProportion;

                // Multiply the scale with the desired proportion to adjust the prop so it fits the console
                propScale *= biggestProportion;

                itemTransform.localScale = propScale;

                // Assuming we always want Y to be the up
                rotTweener = rotator.DOLocalRotate(new Vector3(0, 360, 0), rotationSpeed, RotateMode.LocalAxisAdd).SetEase(Ease.Linear).SetLoops(-1, LoopType.Incremental);

                // Mark item for future destruction
                stoppingCoroutine = StartCoroutine(EndRotation(spotlightDuration));
        }

        private void EndSpotlight()
        {
                // Kill rotation tween, then destroy object
                rotTweener.Kill();
                Destroy(spotlightItem);
                isShowcasing = false;
        }

        System.Collections.IEnumerator EndRotation(float time)
        {
                yield return new WaitForSeconds(time);
                EndSpotlight();
        }
}
