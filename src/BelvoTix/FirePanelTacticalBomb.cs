/*
 * Drives a tactical bomb from the same press-drag-release gesture the main cannon uses. A press
 * that passes CanFire records the start point and time and shows the tank's slider. Each drag
 * rotates the turret toward the drag direction and sets the slider from the drag length. Release
 * calls FireTacticalBomb with the preset power and range and then removes the ability's effect. No
 * target mark is spawned here, and isBegin links the three pointer handlers so only an accepted
 * press can aim or fire.
 */
using UnityEngine;

namespace BelvoTix
{
    /// <summary>
    /// 战术炸弹
    /// </summary>
    public partial class FirePanelTacticalBomb : MonoBehaviour
    {
        public Tank tankModel;//操作对象
        /// <summary>
        /// Optional; when assigned, its effect is removed right after each bomb that actually
        /// fires.
        /// </summary>
        public Ability ability;
        /// <summary>
        /// NonSerialized keeps Unity from saving bulletPower and bulletRange, so both are 0 until
        /// code assigns them at runtime; each bomb uses whatever they hold at release.
        /// </summary>
        [System.NonSerialized]
        public int bulletPower;//攻击力
        [System.NonSerialized]
        public float bulletRange;//攻击范围
        //滑动距离
        private const float SLIDE_DISTANCE = 370f;
        //滑动区间
        private const float SLIDE_MAX = 45f;
        private const float SLIDE_MIN = 10f;
        /// <summary>
        /// True only between a press that CanFire accepted and the next release.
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
        /// Slope and intercept of the distance-to-slider line, rebuilt from AttackRange on every
        /// drag.
        /// </summary>
        private float b;
        /// <summary>
        /// Only Update reads this, and nothing in this class writes it, so it stays 0.
        /// </summary>
        private float targetMarkDistance;

        // Use this for initialization
        void Start()
        {
            // Needs a GameObject named Controller with a ControllerBase when Start runs; otherwise
            // this line throws.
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
                // The Tank is looked up once from the controlled character and then cached.
                if (tankModel == null)
                {
                    tankModel = cb.character.GetComponent<Tank>();
                }
                if (tankModel != null)
                {
                    if (tankModel.CanFire())
                    {
                        // The press records the start point and time and shows the slider; it
                        // creates no target mark.
                        beginPoint = eventData.position;
                        isBegin = true;
                        tankModel.slider.gameObject.SetActive(true);
                        beginTime = Time.time;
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
            endPoint = eventData.position;
            // The isBegin check stops a release that followed a refused press, or a stray up
            // event, from firing.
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
                    if (chargeTime > 1)
                    {
                        chargeTime = 1f;
                    }
                    // CanFire is checked again on release, because the tank may have changed
                    // during the hold.
                    if (tankModel.CanFire())
                    {
                        //发射战术炸弹
                        tankModel.FireTacticalBomb(bulletPower, bulletRange);
                        // Removed only after a bomb fires, so a refused release keeps the ability
                        // active.
                        if (ability != null)
                        {
                            ability.RemoveAbilityEffect();
                        }

                    }

                    // The slider is hidden and reset to its minimum whether or not a bomb fired.
                    tankModel.slider.gameObject.SetActive(false);
                    tankModel.slider.value = tankModel.slider.minValue;
                }
                if (targetMark != null)
                {
                    // Only a mark assigned to the public field from outside can exist here.
                    Destroy(targetMark);

                }
            }
            // Cleared in every case, so later drags are ignored until a new press is accepted.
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
            // Adds 5 units to the drag length scaled so that 370 pixels reach AttackRange, capped
            // at AttackRange. With AttackRange 40, a 74-pixel drag gives 5 + 7 = 12.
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
                        // The slider runs from 10 at 5 units to 45 at AttackRange. With
                        // AttackRange 40, k = 1 and b = 5, so 12 units shows 17.
                        b = SLIDE_MAX - k * tankModel.AttackRange;
                        float fireDistance = GetFireDistance(beginPoint, eventData.position, tankModel);
                        //计算旋转的角度
                        float x = Mathf.Atan2(p.x, p.y) * 180 / Mathf.PI + 60f;
                        // Absolute yaw about world Y from the drag direction, clockwise from
                        // screen up plus 60°: a drag to the left gives -30°.
                        tankModel.turrent.transform.rotation = Quaternion.AngleAxis(x, new Vector3(0, 1, 0));
                        tankModel.slider.value = k * fireDistance + b;
                    }
                }
            }
        }

        /// <summary>
        /// Positions an assigned mark along the turret every frame; at distance 0 it stays hidden
        /// at the turret's own x and z.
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
