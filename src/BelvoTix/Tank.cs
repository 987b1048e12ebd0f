/*
 * Holds state, firing, movement, royale props and death handling for tanks, and Enemy reuses all
 * of it. Every client runs buffUpdate each frame. Only the owner runs suppression follow-up shots,
 * prop magnet, royale poison and, for the controller's character, input. Shots work by having the
 * owner compute launch parameters once and then call the same RPC method locally and on others, so
 * every client spawns an identical local shell. Start pushes life, armor, dodge, name, camp,
 * decorations and level to other clients. Death flows from Dead to RPCTankDead on every client,
 * then through the mode-specific DeadHandle, then to the kill tip.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RangerNet;
using Tanks.CameraControl;
using Tanks.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace BelvoTix
{
    /// <summary>
    /// 坦克.玩家的坦克(tag "Tank"),也是电脑和炮塔的基类.
    /// 普通炮弹,穿甲弹和激光是各客户端的本地物体,由主人的RPC在每个客户端生成,伤害只在主人的客户端结算;
    /// 战术炸弹是网络物体.
    /// </summary>
    public class Tank : Unit
    {
        /// <summary>
        /// 本地玩家的坦克.
        /// </summary>
        public static GameObject LocalPlayerInstance;

        //场景引用
        public Slider slider;
        /// <summary>
        /// Shell aim and muzzle position come from its forward axis; Enemy.Attack turns it toward
        /// the aim point.
        /// </summary>
        public GameObject turrent;
        public GameObject targetPrefabs;
        /// <summary>
        /// Arrow that SenstiveMove lays flat and turns toward the joystick direction.
        /// </summary>
        public Image movementImage;
        public AudioSource audioSource;
        public Tanks.Effects.DamageOutlineFlash damageOutlineFlash;
        /// <summary>
        /// Played through the controller by playPropCollectSound when a controller exists.
        /// </summary>
        public AudioClip propCollectClip;

        //炮弹预制
        public GameObject bulletPrefabs;
        /// <summary>
        /// Armor-piercing shell; FireArmorPiercingRPC turns its gravity off so it flies flat.
        /// </summary>
        public GameObject horizontalBulletPrefabs;
        public GameObject laserPrefabs;
        /// <summary>
        /// Its name is passed to RangerNetwork.InstantiateSceneObject, so the network layer must be
        /// able to load it under that name.
        /// </summary>
        public GameObject bombPrefabs;

        //死亡爆炸
        public GameObject tankExplosinPrefabs;
        /// <summary>
        /// Only shakeMagnitude is read, in RPCTankDead.
        /// </summary>
        public ExplosionSettings m_ExplosionSettings;

        /// <summary>
        /// Found in Awake from the object named "Controller"; it stays null when that object or
        /// component is missing, and most code here checks it before use.
        /// </summary>
        [NonSerialized]
        public ControllerBase cb;

        /// <summary>
        /// Set only by RPCTankDead and cleared by ResetPlayerRPC or Enemy.Respawn; it blocks
        /// firing, movement and owner updates.
        /// </summary>
        [NonSerialized]
        public bool IsDead;

        /// <summary>
        /// Blocks SenstiveMove and the Enemy AI; both reset paths clear it.
        /// </summary>
        [NonSerialized]
        public bool IsStop;

        /// <summary>
        /// Last list given to SetDecoration; it is sent to other clients by Start and by
        /// Enemy.Respawn.
        /// </summary>
        [NonSerialized]
        public List<int> currentDecorations;

        /// <summary>
        /// 大逃杀道具库存,道具ID对应数量.
        /// </summary>
        [NonSerialized]
        public Dictionary<int, int> royaleProps = new Dictionary<int, int>();

        /// <summary>
        /// 压制射击的间隔.
        /// </summary>
        public float suppressionFireInterval = 0.2f;

        /// <summary>
        /// Lower bound on shell flight time; it keeps very short shots from needing a huge vertical
        /// speed.
        /// </summary>
        private const float MIN_FLIGHT_TIME = 0.3f;
        /// <summary>
        /// Seconds between poison ticks.
        /// </summary>
        private const float POISON_INTERVAL = 1f;

        /// <summary>
        /// Starting far in the past lets the first CanFire succeed at once.
        /// </summary>
        private float lastFireTime = -100f;
        /// <summary>
        /// Distance and charge of the last Fire call, reused for every suppression follow-up shot.
        /// </summary>
        private float lastFireDistance;
        private float lastFireCharge;
        /// <summary>
        /// Follow-up shots still owed from the last Fire call.
        /// </summary>
        private int suppressionLeft;
        private float nextSuppressionTime;
        private float nextPoisonTime;
        /// <summary>
        /// -1 means the shell prop has not been looked up; 0 means it was looked up and no match
        /// was found.
        /// </summary>
        private int shellPropID = -1;
        /// <summary>
        /// Instances spawned by SetDecoration, destroyed when the decorations change.
        /// </summary>
        private List<GameObject> decorationObjects = new List<GameObject>();

        /// <summary>
        /// A tank with no network view counts as owned, so offline tanks run the owner logic.
        /// </summary>
        private bool IsMine
        {
            get { return rangerView == null || rangerView.isMine; }
        }

        /// <summary>
        /// The lookup runs in Awake, before Start and before Update.
        /// </summary>
        private void Awake()
        {
            GameObject controller = GameObject.Find("Controller");
            if (controller != null)
            {
                cb = controller.GetComponent<ControllerBase>();
            }
        }

        private void Start()
        {
            //把属性告诉其他客户端,它们用来结算伤害.
            if (rangerView != null && rangerView.isMine)
            {
                NetAttributesStruct attributes = new NetAttributesStruct() { Armor = Armor, DodgeChance = DodgeChance };
                rangerView.RPC("SetDataRPC", CustomTarget.Othter, LifeBase, Life, attributes, NickName ?? string.Empty,
                    ImageName ?? string.Empty, Camp, currentDecorations ?? new List<int>(), Level);
            }
        }

        /// <summary>
        /// The parameter order must match the call in Start: LifeBase, Life, attributes, name,
        /// image, camp, decorations, level. Armor and dodge set both their current and base values;
        /// an empty decoration list leaves the current decorations alone.
        /// </summary>
        [RunRPC]
        public void SetDataRPC(object[] param)
        {
            LifeBase = (int)param[0];
            Life = (int)param[1];
            NetAttributesStruct attributes = (NetAttributesStruct)param[2];
            Armor = ArmorBase = attributes.Armor;
            DodgeChance = DodgeChanceBase = attributes.DodgeChance;
            NickName = (string)param[3];
            ImageName = (string)param[4];
            Camp = (Camp)param[5];
            List<int> decorations = param[6] as List<int>;
            if (decorations != null && decorations.Count > 0)
            {
                SetDecoration(decorations);
            }
            Level = (int)param[7];
        }

        /// <summary>
        /// Each stat is data times rate, with the result truncated where the field is an int; for
        /// example Life 120 with rate 0.9 gives 108. ViewSize is not scaled. Name and image come
        /// from the user data, abilities come only from skills the matching hero has learned, and
        /// passive abilities run once at the end.
        /// </summary>
        public void setData(TankData data, float rate, int heroLevel)
        {
            this.ID = data.ID;
            this.Level = 1;
            this.Experience = 0;
            this.IsDead = false;

            this.LifeBase = (int)(data.Life * rate);
            this.Life = this.LifeBase;
            this.MoveSpeed = this.MoveSpeedBase = (int)(data.MoveSpeed * rate);
            this.ShootSpeed = this.ShootSpeedBase = (int)(data.ShootSpeed * rate);
            this.Power = this.PowerBase = (int)(data.Power * rate);
            this.ExplosionRange = this.ExplosionRangeBase = (float)(data.ExplosionRange * rate);
            this.AttackRange = this.AttackRangeBase = (float)(data.AttackRange * rate);
            this.MagneticRange = this.MagneticRangeBase = (float)(data.MagneticRange * rate);
            this.LifeRecovery = this.LifeRecoveryBase = (int)(data.LifeRecovery * rate);
            this.ViewSize = this.ViewSizeBase = (float)data.ViewSize;
            this.Vampire = this.VampireBase = (float)(data.Vampire * rate);
            this.Armor = this.ArmorBase = (int)(data.Armor * rate);
            this.ArmorPenetration = this.ArmorPenetrationBase = (float)(data.ArmorPenetration * rate);
            this.ExperienceSpeed = this.ExperienceSpeedBase = (float)(data.ExperienceSpeed * rate);
            this.CollisionDamage = this.CollisionDamageBase = (int)(data.CollisionDamage * rate);
            this.DodgeChance = this.DodgeChanceBase = data.DodgeChance * rate;
            this.CritChance = this.CritChanceBase = data.CritChance * rate;
            this.BulletSpeed = this.BulletSpeedBase = data.BulletSpeed * rate;

            UserData userData = GlobalManager.getUserData();
            // The hero whose ID equals the tank data ID; it is null without user data or without a
            // match, and then no abilities or decorations are set.
            UserHeroData hero = userData != null && userData.Heros != null ? userData.Heros.FirstOrDefault(a => a.ID == data.ID) : null;
            if (userData != null)
            {
                this.NickName = userData.Name;
                this.ImageName = userData.ImageName;
            }

            //技能:英雄学过的技能(等级>=1)按技能等级取数据.
            this.Abilitys = new List<Ability>();
            if (data.Abilitys != null && hero != null && hero.SkillLevels != null)
            {
                foreach (int categoryID in data.Abilitys)
                {
                    TankSkillLevel skill = hero.SkillLevels.FirstOrDefault(a => a.AbilityCategoryID == categoryID);
                    // A skill at level 0 or with no record is treated as not learned.
                    if (skill != null && skill.Level >= 1)
                    {
                        AddAbility(categoryID, skill.Level);
                    }
                }
            }

            if (hero != null && hero.CurrentDecorations != null && hero.CurrentDecorations.Count > 0)
            {
                SetDecoration(hero.CurrentDecorations);
            }
            // Runs after Abilitys is filled, so passives from the learned skills apply to this
            // tank.
            executeAbility(TriggerScene.被动触发, this);
        }

        /// <summary>
        /// 取该技能不高于level的最高一级数据.
        /// </summary>
        protected void AddAbility(int categoryID, int level)
        {
            // For example, if the rows for a category have levels 1, 3 and 5 and level is 4, the
            // level 3 row is used; if no row is at or below level, nothing is added.
            AbilityData row = GameData.getAllData<AbilityData>()
                .Where(a => a.AbilityCategoryID == categoryID && a.Level <= level)
                .OrderByDescending(a => a.Level).FirstOrDefault();
            if (row != null)
            {
                Ability ability = Ability.getSingle(row.ID);
                // Links the ability to the tank that releases it.
                ability.ReleaseUnit = this;
                this.Abilitys.Add(ability);
            }
        }

        protected virtual void Update()
        {
            // Runs before the owner check, so buffs tick on every client.
            buffUpdate();

            if (!IsMine || IsDead)
            {
                return;
            }

            // An owned non-enemy tank becomes the local player when it is the controller's
            // character or when no character is set.
            if (!(this is Enemy) && (cb == null || cb.character == null || cb.character == gameObject))
            {
                LocalPlayerInstance = gameObject;
            }

            // The order is follow-up shots, magnet, poison, then player input.
            FireSuppressionFire();
            Magnet();
            Poison();
            if (!(this is Enemy) && cb != null && cb.character == gameObject)
            {
                PlayerControl();
            }
        }

        /// <summary>
        /// 摇杆:乱斗和大逃杀的界面自己处理,其他模式坦克直接按摇杆移动.
        /// </summary>
        private void PlayerControl()
        {
            // Looks the UI up every frame; a melee or royale UI controller takes over input,
            // otherwise the joystick axes drive the tank directly.
            GameObject ui = GameObject.Find("UI");
            MeleeUIController muc = ui != null ? ui.GetComponent<MeleeUIController>() : null;
            RoyaleUIController ruc = ui != null ? ui.GetComponent<RoyaleUIController>() : null;
            if (muc != null)
            {
                muc.playerControl();
            }
            else if (ruc != null)
            {
                ruc.playerControl();
            }
            else
            {
                Vector3 vec = new Vector3(CnControls.CnInputManager.GetAxis("Horizontal"), CnControls.CnInputManager.GetAxis("Vertical"));
                // Ignores joystick drift with a magnitude below about 0.03.
                if (vec.sqrMagnitude > 0.001f)
                {
                    SenstiveMove(vec);
                }
            }
        }

        /// <summary>
        /// 吸引磁力范围内的道具.
        /// </summary>
        private void Magnet()
        {
            // Claims only props that have no target yet, so the first tank in range keeps the
            // prop.
            if (MagneticRange <= 0)
            {
                return;
            }
            foreach (PropMoveHandle handle in FindObjectsOfType<PropMoveHandle>())
            {
                // The claim only sets handle.target.
                if (handle.target == null && Vector3.Distance(handle.transform.position, transform.position) <= MagneticRange)
                {
                    handle.target = gameObject;
                }
            }
        }

        /// <summary>
        /// 大逃杀安全区外中毒:每秒损失LifeBase/safePoisonInterval.
        /// </summary>
        private void Poison()
        {
            RoyaleController rc = cb as RoyaleController;
            // One tick per POISON_INTERVAL; the next tick time advances even when the tank is
            // inside, so ticks stay on a one-second cadence.
            if (rc == null || Time.time < nextPoisonTime)
            {
                return;
            }
            nextPoisonTime = Time.time + POISON_INTERVAL;
            if (IsOutOfSafePlace(rc))
            {
                // Integer division with a floor of 1 and the interval taken as at least 1; for
                // example LifeBase 500 with safePoisonInterval 20 takes 25 per tick.
                TakeDamage(Mathf.Max(1, LifeBase / Mathf.Max(1, rc.safePoisonInterval)), null);
            }
        }

        protected bool IsOutOfSafePlace(RoyaleController rc)
        {
            // After the safe place disappears, every position counts as outside.
            if (rc.isSafePlaceDisappear)
            {
                return true;
            }
            // A radius of zero or less, or no object tagged "SafePlace", counts as inside.
            if (rc.realSafePlaceRadius <= 0)
            {
                return false;
            }
            GameObject sp = GameObject.FindGameObjectWithTag("SafePlace");
            if (sp == null)
            {
                return false;
            }
            Vector3 d = transform.position - sp.transform.position;
            d.y = 0;
            // Horizontal distance must exceed the radius; with radius 50 and offset (30, 10, 40)
            // the flat distance is exactly 50, so the tank counts as inside.
            return d.magnitude > rc.realSafePlaceRadius;
        }

        #region fire

        /// <summary>
        /// 冷却(ShootSpeed为每分钟发数),活着,没有眩晕.
        /// </summary>
        public bool CanFire()
        {
            if (IsDead || Life <= 0 || !IsWalk)
            {
                return false;
            }
            // ShootSpeed is shots per minute, so 30 gives a 2-second interval; zero or negative
            // falls back to 1 second.
            float interval = ShootSpeed > 0 ? 60f / ShootSpeed : 1f;
            return Time.time - lastFireTime >= interval;
        }

        /// <summary>
        /// 开炮,炮弹落在炮塔前方distance处的地面上,落点抖动charge(最大1).
        /// </summary>
        public void Fire(float distance, float charge)
        {
            // Records the shot so FireSuppressionFire can repeat it SuppressionCount times, with
            // the first follow-up one interval later.
            lastFireTime = Time.time;
            lastFireDistance = distance;
            lastFireCharge = charge;
            suppressionLeft = SuppressionCount;
            nextSuppressionTime = Time.time + suppressionFireInterval;
            LaunchShell(distance, charge);
        }

        private void LaunchShell(float distance, float charge)
        {
            // Solves a ballistic arc from the muzzle to a ground point distance ahead of the
            // turret, offset by jitter within radius charge (clamped to 0..1).
            Vector3 start = Muzzle();
            Vector3 aim = turrent.transform.TransformPoint(0, 0, distance);
            Vector2 jitter = UnityEngine.Random.insideUnitCircle * Mathf.Clamp01(charge);
            Vector3 flat = new Vector3(aim.x + jitter.x - start.x, 0, aim.z + jitter.y - start.z);

            //弹射器提升的是BulletSpeedBase.
            float speed = Mathf.Max(BulletSpeed, BulletSpeedBase);
            if (speed <= 0)
            {
                speed = 20f;
            }
            // Flight time is the horizontal distance divided by speed, but at least
            // MIN_FLIGHT_TIME.
            float time = Mathf.Max(flat.magnitude / speed, MIN_FLIGHT_TIME);
            float g = Physics.gravity.y != 0 ? -Physics.gravity.y : 9.81f;
            Vector3 velocity = flat / time;
            // Vertical speed is chosen so that start.y + vy·t − g·t²/2 = 0, which puts the landing
            // point at height 0. For example, with a flat distance of 20, speed 20, start.y 2 and
            // g 9.81, t is 1 and vy is 2.905.
            velocity.y = (0.5f * g * time * time - start.y) / time;

            // An ExplosionRange of zero or less falls back to 10.
            float range = ExplosionRange > 0 ? ExplosionRange : 10f;
            object[] param = { SVector3.VToSV(start), SVector3.VToSV(velocity), Power, range };
            // The jitter is rolled once here, and both the local call and the RPC get the same
            // params array, so every client spawns the same trajectory.
            FireRPC(param);
            rangerView.RPC("FireRPC", CustomTarget.Othter, param);
        }

        [RunRPC]
        public void FireRPC(object[] param)
        {
            // Position and velocity arrive as SVector3 and are converted back before spawning.
            GameObject shell = SpawnShell(bulletPrefabs, SVector3.SVtoV((SVector3)param[0]), SVector3.SVtoV((SVector3)param[1]));
            Bullet bullet = shell.GetComponent<Bullet>();
            bullet.parentObj = gameObject;
            bullet.power = (int)param[2];
            bullet.explosionRange = (float)param[3];
        }

        /// <summary>
        /// 穿甲弹:水平飞行,飞出range后消失.
        /// </summary>
        public void FireArmorPiercing(int power, float range)
        {
            // Restarts the normal cannon cooldown.
            lastFireTime = Time.time;
            Vector3 forward = turrent.transform.forward;
            forward.y = 0;
            // Starts 1.5 units ahead of the turret on the ground plane, with no upward offset,
            // unlike Muzzle.
            Vector3 start = turrent.transform.position + forward.normalized * 1.5f;
            float speed = Mathf.Max(BulletSpeed, BulletSpeedBase);
            Vector3 velocity = forward.normalized * (speed > 0 ? speed : 20f);
            object[] param = { SVector3.VToSV(start), SVector3.VToSV(velocity), power, range };
            FireArmorPiercingRPC(param);
            rangerView.RPC("FireArmorPiercingRPC", CustomTarget.Othter, param);
        }

        [RunRPC]
        public void FireArmorPiercingRPC(object[] param)
        {
            Vector3 start = SVector3.SVtoV((SVector3)param[0]);
            GameObject shell = SpawnShell(horizontalBulletPrefabs, start, SVector3.SVtoV((SVector3)param[1]));
            // With gravity off, the shell keeps its horizontal velocity.
            shell.GetComponent<Rigidbody>().useGravity = false;
            HorizontalBullet bullet = shell.GetComponent<HorizontalBullet>();
            bullet.parentObj = gameObject;
            bullet.power = (int)param[2];
            bullet.bulletRange = (float)param[3];
            // Set to the same point the shell spawns at.
            bullet.startPosition = start;
        }

        /// <summary>
        /// 电磁干扰:从炮塔到targetPos的激光.
        /// </summary>
        public void FireElectromagneticAttack(Vector3 targetPos, int hurt)
        {
            // Restarts the normal cannon cooldown; the hurt value travels in the RPC to every
            // client.
            lastFireTime = Time.time;
            object[] param = { SVector3.VToSV(targetPos), hurt };
            FireLaserRPC(param);
            rangerView.RPC("FireLaserRPC", CustomTarget.Othter, param);
        }

        [RunRPC]
        public void FireLaserRPC(object[] param)
        {
            ShowLaser(SVector3.SVtoV((SVector3)param[0]), this, (int)param[1]);
        }

        private void ShowLaser(Vector3 end, Tank parent, int hurt)
        {
            // Spawned at the turret; the laser receives the turret transform, the parent tank and
            // the hurt value.
            GameObject obj = Instantiate(laserPrefabs, turrent.transform.position, Quaternion.identity);
            LaserBullet laser = obj.GetComponent<LaserBullet>();
            laser.endPosition = end;
            laser.shooter = turrent.transform;
            laser.parentTank = parent;
            laser.hurt = hurt;
        }

        /// <summary>
        /// 战术炸弹:在脚下放下网络炸弹,1秒后爆炸.
        /// </summary>
        public void FireTacticalBomb(int power, float range)
        {
            // Restarts the cannon cooldown. The bomb is a network scene object, created once at
            // the tank's feet instead of through a per-client RPC.
            lastFireTime = Time.time;
            GameObject obj = RangerNetwork.InstantiateSceneObject(bombPrefabs.name, transform.position);
            BombProp bomb = obj.GetComponent<BombProp>();
            bomb.damage = power;
            // A range of zero or less falls back to 10.
            bomb.explosionRange = range > 0 ? range : 10f;
            bomb.parentObj = gameObject;
        }

        /// <summary>
        /// 压制射击:开炮后按间隔补发SuppressionCount发.
        /// </summary>
        public void FireSuppressionFire()
        {
            // Fires at most one follow-up per frame and pauses while the tank is dead or cannot
            // walk, keeping the remaining count. With SuppressionCount 2 and an interval of 0.2,
            // shots go out near t, t+0.2 and t+0.4. Each follow-up re-reads the turret direction
            // and rolls new jitter.
            if (suppressionLeft > 0 && Time.time >= nextSuppressionTime && !IsDead && IsWalk)
            {
                suppressionLeft--;
                nextSuppressionTime = Time.time + suppressionFireInterval;
                LaunchShell(lastFireDistance, lastFireCharge);
            }
        }

        /// <summary>
        /// 超负荷电弧.
        /// </summary>
        public void showOverloadArc(Transform target)
        {
            // Sends only the target position; receivers draw the arc without a parent tank and
            // with zero hurt.
            object[] param = { SVector3.VToSV(target.position) };
            OverloadArcRPC(param);
            rangerView.RPC("OverloadArcRPC", CustomTarget.Othter, param);
        }

        [RunRPC]
        public void OverloadArcRPC(object[] param)
        {
            //只画线,不带伤害.
            ShowLaser(SVector3.SVtoV((SVector3)param[0]), null, 0);
        }

        private Vector3 Muzzle()
        {
            // Spawn point 1.5 units ahead of the turret on the ground plane and 1 unit up.
            Vector3 forward = turrent.transform.forward;
            forward.y = 0;
            return turrent.transform.position + forward.normalized * 1.5f + Vector3.up;
        }

        private GameObject SpawnShell(GameObject prefab, Vector3 pos, Vector3 velocity)
        {
            // The shell faces along its velocity and starts with it.
            GameObject shell = Instantiate(prefab, pos, Quaternion.LookRotation(velocity));
            shell.GetComponent<Rigidbody>().velocity = velocity;
            // Every shell collider ignores every collider on this tank and its children, so the
            // shell cannot hit its own shooter.
            Collider[] mine = GetComponentsInChildren<Collider>();
            foreach (Collider c in shell.GetComponentsInChildren<Collider>())
            {
                foreach (Collider m in mine)
                {
                    Physics.IgnoreCollision(c, m);
                }
            }
            return shell;
        }

        #endregion

        #region royale

        /// <summary>
        /// 用掉n发炮弹(大逃杀).
        /// </summary>
        public void UseProp(int n)
        {
            // Only reduces an existing entry, never below zero; with no entry for the shell prop
            // nothing changes.
            int id = ShellPropID();
            int have;
            if (royaleProps.TryGetValue(id, out have))
            {
                royaleProps[id] = Mathf.Max(0, have - n);
            }
        }

        /// <summary>
        /// 拾取大逃杀道具,不超过携带上限CarryCount.
        /// </summary>
        public void AddRoyaleProp(int propID, int count)
        {
            // A missing entry starts at 0. The count is capped at CarryCount, or left uncapped
            // when the data is missing or CarryCount is zero or less; for example, 8 held plus 5
            // picked up with CarryCount 10 gives 10.
            RoyalePropData data = GameData.getSingleData<RoyalePropData>(propID);
            int have;
            royaleProps.TryGetValue(propID, out have);
            int max = data != null && data.CarryCount > 0 ? data.CarryCount : int.MaxValue;
            royaleProps[propID] = Mathf.Min(have + count, max);
        }

        /// <summary>
        /// 炮弹道具的ID:预制上带ShellProp的那一行.
        /// </summary>
        private int ShellPropID()
        {
            // Resolved once: each prop's prefab is loaded through Resources until one has a
            // ShellProp component. If none has one, the ID stays 0 and the search is not retried.
            if (shellPropID < 0)
            {
                shellPropID = 0;
                foreach (RoyalePropData data in GameData.getAllData<RoyalePropData>())
                {
                    GameObject prefab = Resources.Load<GameObject>(data.Prefabs);
                    if (prefab != null && prefab.GetComponent<ShellProp>() != null)
                    {
                        shellPropID = data.ID;
                        break;
                    }
                }
            }
            return shellPropID;
        }

        #endregion

        /// <summary>
        /// Forwards to AddExperience.
        /// </summary>
        public void AddTankExperience(int exp)
        {
            AddExperience(exp);
        }

        public override void AddExperience(int add)
        {
            // Level is raised to at least 1 before the base class applies the experience.
            if (Level < 1)
            {
                Level = 1;
            }
            base.AddExperience(add);
        }

        public override void LevelUp()
        {
            // Only raises Level by one; no stats change here.
            Level += 1;
        }

        /// <summary>
        /// 摇杆移动:转向摇杆方向,按MoveSpeed前进.
        /// </summary>
        public void SenstiveMove(Vector3 joystick)
        {
            // Joystick x and y map to world x and z, and the amount is the joystick magnitude
            // capped at 1.
            if (IsDead || IsStop || !IsWalk)
            {
                return;
            }
            Vector3 dir = new Vector3(joystick.x, 0, joystick.y);
            float amount = Mathf.Clamp01(dir.magnitude);
            if (amount <= 0)
            {
                return;
            }
            // Turns at MoveSpeed·30 degrees per second (MoveSpeed 6 gives 180°/s) but moves along
            // the current forward, so the tank arcs while it turns toward the joystick.
            transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(dir), MoveSpeed * 30f * Time.deltaTime);
            transform.position += transform.forward * MoveSpeed * amount * Time.deltaTime;

            // Starts the engine sound when it is not already playing.
            if (audioSource != null && !audioSource.isPlaying)
            {
                audioSource.Play();
            }
            if (movementImage != null)
            {
                //箭头平放在地上,本地x轴指向摇杆方向.
                movementImage.transform.rotation = Quaternion.Euler(90, -Mathf.Atan2(dir.z, dir.x) * Mathf.Rad2Deg, 0);
            }
        }

        public void SetDecoration(List<int> decorations)
        {
            // Previous decoration instances are destroyed before the new list is applied, so
            // decorations never stack.
            foreach (GameObject obj in decorationObjects)
            {
                if (obj != null)
                {
                    Destroy(obj);
                }
            }
            decorationObjects.Clear();
            currentDecorations = decorations;

            // Each ID with data and a non-empty prefab path is spawned as a child at the tank's
            // origin; other IDs are skipped.
            foreach (int id in decorations)
            {
                DecorationData data = GameData.getSingleData<DecorationData>(id);
                GameObject prefab = data != null && !string.IsNullOrEmpty(data.Prefabs) ? Resources.Load<GameObject>(data.Prefabs) : null;
                if (prefab != null)
                {
                    GameObject obj = Instantiate(prefab, transform);
                    obj.transform.localPosition = Vector3.zero;
                    decorationObjects.Add(obj);
                }
            }
        }

        public void playPropCollectSound()
        {
            // Plays through the controller, so nothing plays without one.
            if (cb != null && propCollectClip != null)
            {
                cb.playSoundEffect(propCollectClip);
            }
        }

        [RunRPC]
        public void ResetPlayerRPC(object[] param)
        {
            // Expects the position in param[0] and the decorations in param[1], matching
            // Enemy.Respawn. The object is activated last, after its state is reset.
            Life = LifeBase;
            removeAllBuff();
            IsDead = false;
            IsStop = false;
            transform.position = SVector3.SVtoV((SVector3)param[0]);
            List<int> decorations = param[1] as List<int>;
            if (decorations != null && decorations.Count > 0)
            {
                SetDecoration(decorations);
            }
            gameObject.SetActive(true);
        }

        #region dead

        public override void Dead(string attackName, string tartgetName, KillCategory killCategory)
        {
            // Deaths after the match ends are ignored. The local call and the RPC to others use
            // the same params.
            if (cb != null && cb.gameState == GameState.End)
            {
                return;
            }
            object[] param = { attackName, tartgetName, killCategory };
            RPCTankDead(param);
            rangerView.RPC("RPCTankDead", CustomTarget.Othter, param);
        }

        [RunRPC]
        public void RPCTankDead(object[] param)
        {
            // Guards against handling the same death twice on one client.
            if (IsDead)
            {
                return;
            }
            IsDead = true;
            Life = 0;
            DeadCount += 1;

            // The explosion and screen shake happen only for the local character or for tanks
            // within 30 units of it.
            if (cb != null && cb.character != null &&
                (cb.character == gameObject || Vector3.Distance(cb.character.transform.position, transform.position) < 30f))
            {
                if (tankExplosinPrefabs != null)
                {
                    Instantiate(tankExplosinPrefabs, transform.position, Quaternion.identity);
                }
                ScreenShakeController shake = Singleton<ScreenShakeController>.s_Instance;
                if (shake != null && m_ExplosionSettings != null)
                {
                    shake.DoShake(transform.position, m_ExplosionSettings.shakeMagnitude, 0.5f);
                }
            }

            // DeadHandle runs before the kill tip; Enemy overrides it.
            DeadHandle();
            ShowKillTips(param[0] as string, param[1] as string, (KillCategory)param[2]);
        }

        /// <summary>
        /// 死后:训练中销毁;乱斗和团队隐藏,本地玩家弹出复活面板;大逃杀隐藏,本地玩家比赛结束.
        /// </summary>
        protected virtual void DeadHandle()
        {
            // Training destroys the tank outright, and no reset panel or game-over state is shown.
            if (cb is TrainingController)
            {
                Destroy(gameObject);
                return;
            }

            // Only the owning client's own character triggers the royale game over or the melee
            // and team reset panel; every other tank is just hidden.
            if (cb != null && cb.character == gameObject && IsMine)
            {
                RoyaleController rc = cb as RoyaleController;
                if (rc != null)
                {
                    // An End state is not rolled back to GameOver.
                    if (rc.royaleState != RoyaleState.End)
                    {
                        rc.royaleState = RoyaleState.GameOver;
                    }
                }
                else
                {
                    GameObject ui = GameObject.Find("UI");
                    if (ui != null)
                    {
                        MeleeUIController muc = ui.GetComponent<MeleeUIController>();
                        TeamUIController tuc = ui.GetComponent<TeamUIController>();
                        if (muc != null)
                        {
                            muc.ShowResetPanel();
                        }
                        else if (tuc != null)
                        {
                            tuc.ShowResetPanel();
                        }
                    }
                }
            }
            gameObject.SetActive(false);
        }

        /// <summary>
        /// 击杀提示.
        /// </summary>
        public void ShowKillTips(string attackName, string tartgetName, KillCategory killCategory)
        {
            // Without an attacker name the text names only the target; otherwise it names the
            // attacker and the target. Any kill category other than None is appended by its enum
            // name, for example DoubleKill.
            string text = string.IsNullOrEmpty(attackName) ? tartgetName + " 阵亡" : attackName + " 击败了 " + tartgetName;
            if (killCategory != KillCategory.None)
            {
                text += " " + killCategory;
            }
            TipsUtils.ShowTips(text);
        }

        #endregion
    }
}
