/*
 * Handles the press-drag-release gesture on this panel by aiming only. An accepted press records
 * the start point, each drag rotates the tank's turret toward the drag direction, and release just
 * ends the aim. No slider is shown and no timing is taken. isBegin, set by a press that passes
 * CanFire and cleared by every release, gates the drag handler, and Update only moves a mark that
 * was assigned from outside.
 */
using UnityEngine;

namespace BelvoTix
{
    /// <summary>
    /// 凌乱陷阱
    /// </summary>
    public partial class FirePanelFireAttack : MonoBehaviour
    {
        public Tank tankModel;//操作对象
        [System.NonSerialized]
        public int hurt;//凌乱陷阱伤害值
        public Ability ability;
        //滑动距离
        private const float SLIDE_DISTANCE = 370f;
        //滑动区间
        private const float SLIDE_MAX = 45f;
        private const float SLIDE_MIN = 10f;
        /// <summary>
        /// Gates the drag handler; only a press that passed CanFire sets it.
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
        private float b;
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
                // The Tank is cached from the controlled character on first use.
                if (tankModel == null)
                {
                    tankModel = cb.character.GetComponent<Tank>();
                }
                if (tankModel != null)
                {
                    if (tankModel.CanFire())
                    {
                        // Drag offsets are measured from this point; the press shows no slider and
                        // starts no timer.
                        beginPoint = eventData.position;
                        isBegin = true;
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
            // The release only ends the aim, and the turret keeps the direction from the last
            // drag.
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
                // Offset from the press point in screen pixels; only its direction is used here,
                // not its length.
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
                        //计算旋转的角度
                        float x = Mathf.Atan2(p.x, p.y) * 180 / Mathf.PI + 60f;
                        // Absolute yaw about world Y: a straight-up drag gives 60°, right gives
                        // 150°, and left gives -30°.
                        tankModel.turrent.transform.rotation = Quaternion.AngleAxis(x, new Vector3(0, 1, 0));
                    }
                }
            }
        }
        /// <summary>
        /// Keeps an assigned mark on the turret's forward axis every frame, so it turns with the
        /// turret.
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
                        // The mark stays hidden while its distance is under 5, and targetMarkDistance
                        // is never changed in this class.
                        if (targetMarkDistance < 5f)
                        {
                            targetMark.gameObject.SetActive(false);
                        }
                        else
                        {
                            targetMark.gameObject.SetActive(true);
                        }
                        // At distance 0 this is the turret's own position, with y pinned to 0.1.
                        Vector3 targetPos = tankModel.turrent.transform.TransformPoint(0, 0, targetMarkDistance);
                        targetMark.transform.position = new Vector3(targetPos.x, 0.1f, targetPos.z);
                    }
                }
            }
        }
    }
}
