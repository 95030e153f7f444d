using UnityEngine;

/// <summary>
/// Data only; Unity fills these public fields from values set in the Inspector.
/// </summary>
public sealed class VehicleProperties : MonoBehaviour
{
    /// <summary>
    /// Unity saves this enum as its number, so reordering members silently changes the type of
    /// vehicles already saved.
    /// </summary>
    public enum VehicleTypes {Traffic, Player};
    public VehicleTypes vehicleType;
    public int lifeCount; //initial value

    public int handling; //Acceleration in left-right movement (initial)
    public int rotationAccuracy; //Rotation speed
    public int acceleration; //forward/backward acceleration
    public int deceleration; //negative acceleration (decelartion)
    public int topSpeed; //Topspeed of the vehicle
    public int minimumSpeed; //Below this speed, the vehicle will stop moving
    public int maximumSpeed; //Above this speed, the player cannot accelarte the vehicle more even more.

    public bool isLongVehicle; //to indicate that the vehicle tends to create stronger impacts with the side walls
}
