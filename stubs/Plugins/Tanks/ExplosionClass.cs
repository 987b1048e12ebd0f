// Stands in for the ExplosionClass enum of the Unity Tanks sample, the kind of blast an ExplosionSettings asset describes.
public enum ExplosionClass
{
    Small,
    Large,
    TankExplosion,
    TurretExplosion,
}
