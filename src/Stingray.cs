/*
 * Makes the creature keep near the sea floor and steer around obstacles with three short rays.
 * TargetModifier lowers each waypoint toward the ground beneath it. CheckCollisions, run every
 * Update by the base class, slows the creature, quickens its turning and sets its waypoint
 * distance to the nearest hit as obstacles near, then bends the target away from them.
 */
using UnityEngine;

public class Stingray : SeaCreature
{
    protected override Vector3 TargetModifier(Vector3 point)
    {
        RaycastHit hit;
        
        // Casting down from one unit above the point finds the ground under it; with no hit the
        // point is returned unchanged.
        if (Physics.Raycast (new Ray (point + Vector3.up, Vector3.down), out hit, Mathf.Infinity, Layermask))
        {
            float dist = hit.point.y + 2.0f;
            float yValue = (InBounds) ? dist : MinimumHeight;
            
            Vector3 point2 = point;
            // Min keeps the result no higher than MinimumHeight.
            point2.y = Mathf.Min(yValue, MinimumHeight);
            point = point2;
        }
        
        return point;
    }
    
    protected override void CheckCollisions()
    {
        // Tilted 10 degrees about the right axis, so it probes ahead and slightly down; rightFwd
        // points forward-left and leftFwd1 forward-right.
        Vector3 leftFwd = Quaternion.AngleAxis(10, transform.right) * transform.forward;

        Vector3 rightFwd = Quaternion.AngleAxis(-45, transform.up) * transform.forward;
        Vector3 leftFwd1 = Quaternion.AngleAxis(45, transform.up) * transform.forward;
        
        float valueA = 0.0f;
        float valueA2 = 0.0f;
        
        float distance = OriginalSpeed * 1.5f;
        
        RaycastHit hit;
        RaycastHit rightInfo;
        RaycastHit leftInfo1;
        
        bool leftHit = Physics.Raycast(transform.position, leftFwd, out hit, distance, Layermask);
        // Each ray keeps its own hit; hit then holds the nearest of the rays that hit.
        bool rightHit = Physics.Raycast(transform.position, rightFwd, out rightInfo, distance, Layermask);
        bool leftHit1 = Physics.Raycast(transform.position, leftFwd1, out leftInfo1, distance, Layermask);
        if (rightHit && (!leftHit || rightInfo.distance < hit.distance)) hit = rightInfo;
        if (leftHit1 && (!(leftHit || rightHit) || leftInfo1.distance < hit.distance)) hit = leftInfo1;
        
        // Restored every call so the slowdown below never builds up across frames.
        SwimmingSpeed = OriginalSpeed;
        TurnSpeed = OriginalTurnSpeed;
        WaypointDistance = OriginalWaypointDistance;
        
        if(leftHit || rightHit || leftHit1)
        {
            // With distance 3 and a hit at 1.5, the goal is 0.55 times the speed, but t is
            // Time.deltaTime, so at 0.02 it falls only to 0.991 times.
            SwimmingSpeed = Mathf.Lerp(OriginalSpeed, OriginalSpeed * Mathf.Lerp(0.1f, 1.0f, hit.distance / distance), Time.deltaTime);
            TurnSpeed = Mathf.Lerp(OriginalTurnSpeed, OriginalTurnSpeed * Mathf.Lerp(2, 1, hit.distance / distance), Time.deltaTime);

            WaypointDistance = hit.distance;
        }
        
        if(rightHit)
        {
            valueA = Mathf.Lerp(1.0f, 0.0f, rightInfo.distance / distance);
        }
        
        if(leftHit1)
        {
            valueA2 = Mathf.Lerp(-1.0f, 0.0f, leftInfo1.distance / distance);
        }
        
        // Obstacles on both sides turn the target 90 degrees to the right.
        if (rightHit && leftHit1)
        {
            Quaternion rot = Quaternion.AngleAxis(90, transform.up);

            Vector3 fwd = rot * transform.forward;
                      
            TargetPosition = transform.position + fwd.normalized * WaypointDistance;
            TargetPosition = ClampToBounds(TargetPosition);
            TargetPosition = TargetModifier(TargetPosition);
        }
        else if(rightHit || leftHit1)
        {
            float combined = valueA + valueA2;

            TargetPosition = transform.position + (transform.forward + (transform.right * combined).normalized).normalized * WaypointDistance;
            TargetPosition = ClampToBounds(TargetPosition);
            TargetPosition = TargetModifier(TargetPosition);
        }
    }
}
