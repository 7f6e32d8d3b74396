using System;

public interface IGearShifter
{
    Action<int> OnGearShift { get; set; }
    float GetGearRatio(int gear);
    int GetCurrentGear();
    void ClutchPressed();
    void ClutchReleased();
}
