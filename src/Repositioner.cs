/*
 * On respawn, returns the object to respawnPos and respawnSize, resets the PressurePlate
 * components on it and optionally sets its collider. A forced respawn, as issued from
 * Respawnable.Start, runs after three frames.
 */
using System.Collections;
using UnityEngine;

public class Repositioner : Respawnable
{
    public Vector3 respawnPos;
    public Vector2 respawnSize;

    public PressurePlate deactivatingPlate;

    public bool handleCollider;
    public bool activateCollider = true;

    public override void Respawn(bool forceRespawn)
    {
        base.Respawn(forceRespawn);

        if (forceRespawn)
            StartCoroutine(DelayedRespawn());       // delayed so pressure plate focus setup happens on the same frame
        else
            PerformRespawn();
    }

    private IEnumerator DelayedRespawn()
    {
        for (int i = 0; i < 3; i++)
            yield return null;

        PerformRespawn();
    }

    private void PerformRespawn()
    {
        // While deactivatingPlate is pressed, the object keeps its moved state.
        if (deactivatingPlate != null && deactivatingPlate.activated)
            return;

        transform.localPosition = respawnPos;

        if (GetComponent<SpriteRenderer>() != null)
            GetComponent<SpriteRenderer>().size = respawnSize;

        // Only plates on this same GameObject are reset.
        PressurePlate[] plates = gameObject.GetComponents<PressurePlate>();
        foreach (PressurePlate plate in plates)
            plate.ResetPlate();

        if (handleCollider)
            GetComponent<Collider2D>().enabled = activateCollider;
    }
}
