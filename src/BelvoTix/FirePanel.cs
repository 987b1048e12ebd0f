/*
 * Turns a press-drag-release gesture on this UI element into an aimed cannon shot from the
 * controlled tank. A press records the start point and time and shows the tank's power slider, and
 * outside Royale mode it also spawns a fresh target mark. Each drag rotates the turret toward the
 * drag direction and converts the drag length into a shot distance, which drives both the slider
 * and the mark. Release fires with that distance and a charge time capped at one second, and
 * Update keeps the mark on the turret's forward axis every frame. isBegin ties the three pointer
 * handlers together, so only a press that passed the CanFire check can aim or fire.
 */
using UnityEngine;

namespace BelvoTix
{
    /// <summary>
    /// 发炮
    /// </summary>
    public partial class FirePanel : MonoBehaviour
    {
        //滑动距离
        private const float SLIDE_DISTANCE = 370f;
        //滑动区间
        private const float SLIDE_MAX = 45f;
        private const float SLIDE_MIN = 10f;
        /// <summary>
        /// Set only when a press passes CanFire; drag and release do nothing without it, and every
        /// release clears it.
        /// </summary>
        private bool isBegin = false;
        private float beginTime;//开始时间
        private float endTime;//结束时间
        private ControllerBase cb;
        /// <summary>
        /// 目标纹理
        /// </summary>
        public GameObject targetMark;
        //私有变量
        private float k;
        /// <summary>
        /// k and b are the slope and intercept of the line that maps shot distance to slider value;
        /// every drag recomputes them from the tank's AttackRange.
        /// </summary>
        private float b;
        public Tank tankModel;//操作对象
        /// <summary>
        /// Last distance a drag computed; Update reads it every frame to place the mark, and a
        /// press resets it to 0 so the mark stays hidden until the first drag.
        /// </summary>
        private float targetMarkDistance;

        // Use this for initialization
        void Start()
        {
            // Requires a GameObject named Controller with a ControllerBase when Start runs;
            // otherwise Find returns null and this line throws.
            cb = GameObject.Find("Controller").GetComponent<ControllerBase>();
            EventTriggerListener.Get(gameObject).onDown = FireButtonDown;
            EventTriggerListener.Get(gameObject).onUp = FireButtonUp;
            EventTriggerListener.Get(gameObject).onDrag = FireButtonDrag;
        }
        /// <summary>
        /// 发炮按钮按下
        /// </summary>
        /// <param name="go"></param>
        /// <param name="eventData"></param>
        private void FireButtonDown(GameObject go, UnityEngine.EventSystems.PointerEventData eventData)
        {
            if (cb.character)
            {
                // The Tank component is looked up once from the controlled character and then
                // cached; each handler repeats the lookup because any of them may run first.
                if (tankModel == null)
                {
                    tankModel = cb.character.GetComponent<Tank>();
                }
                if (tankModel != null)
                {
                    if (tankModel.CanFire())
                    {
                        beginPoint = eventData.position;
                        isBegin = true;
                        tankModel.slider.gameObject.SetActive(true);
                        beginTime = Time.time;

                        //目标初始化
                        if (targetMark != null)
                        {
                            // Keeps a single mark: one left over from an earlier press is
                            // destroyed before the new one is spawned.
                            Destroy(targetMark);
                        }
                        // In Royale mode no mark is spawned, so the drag handler and Update skip
                        // all mark work for this press.
                        if (GlobalManager.modeCategory != ModeCategory.Royale)
                        {
                            GameObject target = GameObject.Instantiate(tankModel.targetPrefabs, tankModel.transform.position, Quaternion.identity);
                            targetMark = target;
                            targetMarkDistance = 0;
                        }

                    }
                }


            }

        }
        /// <summary>
        /// 发炮按钮弹起
        /// </summary>
        /// <param name="go"></param>
        /// <param name="eventData"></param>
        private void FireButtonUp(GameObject go, UnityEngine.EventSystems.PointerEventData eventData)
        {
            // endPoint is stored even when no aim is in progress, but only the guarded block below
            // reads it.
            endPoint = eventData.position;
            if (cb.character && isBegin)
            {
                endTime = Time.time;
                if (tankModel == null)
                {
                    tankModel = cb.character.GetComponent<Tank>();
                }
                if (tankModel != null)
                {
                    float fireDistance = GetFireDistance(beginPoint, endPoint, tankModel);
                    float chargeTime = endTime - beginTime;
                    // Hold time is capped at one second, so a 2.4 s press reaches Fire as 1.0.
                    if (chargeTime > 1)
                    {
                        chargeTime = 1f;
                    }
                    // CanFire is checked again on release because the tank's state can change
                    // during the hold; if it now refuses, nothing fires, but the slider and mark
                    // are still cleaned up.
                    if (tankModel.CanFire())
                    {
                        tankModel.Fire(fireDistance, chargeTime);

                        if (GlobalManager.modeCategory == ModeCategory.Royale)
                        {
                            // In Royale mode each shot is followed at once by UseProp(1).
                            tankModel.UseProp(1);
                        }
                    }

                    // The slider is hidden and reset to its minimum whether or not a shot went
                    // off.
                    tankModel.slider.gameObject.SetActive(false);
                    tankModel.slider.value = tankModel.slider.minValue;
                }
                if (targetMark != null)
                {
                    Destroy(targetMark);

                }
            }
            // Cleared in every case, so a release without an accepted press, or one after the
            // character is gone, leaves no aim in progress.
            isBegin = false;


        }
        /// <summary>
        /// 获取开炮射击距离
        /// </summary>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <returns></returns>
        private float GetFireDistance(Vector3 start, Vector3 end, Tank model)
        {
            // Every drag pixel adds 1/(370/(AttackRange-5)) units on top of a 5-unit floor, so a
            // 370-pixel drag reaches exactly AttackRange. With AttackRange 40 the scale is 370/35
            // ≈ 10.57 px per unit: a 185 px drag gives 5 + 17.5 = 22.5, and a 500 px drag gives
            // 52.3, which is clamped to 40. Only x and y count, because Vector2.Distance drops z.
            float distance = 5f + Vector2.Distance(start, end) / (SLIDE_DISTANCE / (model.AttackRange - 5f));
            if (distance > model.AttackRange)
            {
                distance = model.AttackRange;
            }
            return distance;
        }
        /// <summary>
        /// 发炮滑动
        /// </summary>
        /// <param name="go"></param>
        /// <param name="eventData"></param>
        private void FireButtonDrag(GameObject go, UnityEngine.EventSystems.PointerEventData eventData)
        {
            if (isBegin)
            {
                Vector2 p = eventData.position - new Vector2(beginPoint.x, beginPoint.y);

                GameObject controlplayer = cb.character;
                if (controlplayer)
                {
                    if (tankModel == null)
                    {
                        tankModel = cb.character.GetComponent<Tank>();
                    }
                    if (tankModel != null)
                    {
                        //斜体赋初值
                        k = 35 / (tankModel.AttackRange - 5f);
                        // With k = 35/(AttackRange-5) and b = 45 - k*AttackRange, the slider reads
                        // 10 at the 5-unit minimum and 45 at full range. With AttackRange 40, k =
                        // 1 and b = 5, so a 22.5-unit shot shows 27.5.
                        b = SLIDE_MAX - k * tankModel.AttackRange;
                        float fireDistance = GetFireDistance(beginPoint, eventData.position, tankModel);
                        //计算旋转的角度
                        float x = Mathf.Atan2(p.x, p.y) * 180 / Mathf.PI + 60f;
                        // Atan2(p.x, p.y) measures the drag direction clockwise from screen up, so
                        // a straight-up drag gives 60° after the offset and a drag to the right
                        // gives 150°; the result is an absolute rotation around world Y, not one
                        // relative to the hull.
                        tankModel.turrent.transform.rotation = Quaternion.AngleAxis(x, new Vector3(0, 1, 0));
                        tankModel.slider.value = k * fireDistance + b;
                        targetMarkDistance = fireDistance;
                        if (targetMark != null)
                        {
                            // TransformPoint places the mark fireDistance units along the turret's
                            // local forward axis, with the turret's scale applied, and y is then
                            // pinned at 0.1.
                            Vector3 targetPos = tankModel.turrent.transform.TransformPoint(0, 0, fireDistance);
                            targetMark.transform.position = new Vector3(targetPos.x,0.1f,targetPos.z);
                        }

                    }
                }
            }
        }
        /// <summary>
        /// Runs every frame while a mark exists, so the mark follows the turret even between drag
        /// events.
        /// </summary>
        private void Update()
        {
            if (targetMark != null)
            {
                GameObject controlplayer = cb.character;
                if (controlplayer)
                {
                    if (tankModel == null)
                    {
                        tankModel = cb.character.GetComponent<Tank>();
                    }
                    if (tankModel != null)
                    {
                        // Distances under 5 occur only between a press and its first drag, because
                        // GetFireDistance never returns less than 5 when AttackRange is above 5.
                        if (targetMarkDistance < 5f)
                        {
                            targetMark.gameObject.SetActive(false);
                        }
                        else
                        {
                            targetMark.gameObject.SetActive(true);
                        }
                        Vector3 targetPos = tankModel.turrent.transform.TransformPoint(0, 0, targetMarkDistance);
                        targetMark.transform.position = new Vector3(targetPos.x, 0.1f, targetPos.z);
                    }
                }
            }
        }
    }
}
