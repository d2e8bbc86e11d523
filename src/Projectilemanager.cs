/*
 * Singleton that hands out sequential projectile ids, keeps a list of registered projectiles and
 * drops destroyed ones each frame. It also provides a coroutine that fades a projectile's light
 * before destroying it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Experimental.Rendering.Universal;

public class ProjectileManager : MonoBehaviour
{

    public static ProjectileManager instance;

    private int currentID = 0;

    private List<Projectile> listOfProjectiles = new List<Projectile>();

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        } else if (instance != this)
        {
            Destroy(this);
        }
    }

    // Update is called once per frame
    void Update()
    {
        for (int i = 0; i < listOfProjectiles.Count; i++)
        {
            // Destroyed projectiles compare equal to null through Unity's overloaded ==. Stepping
            // i back after RemoveAt keeps the next element from being skipped; e.g. in [A, null,
            // B], B is checked at index 1.
            if (listOfProjectiles[i] == null)
            {
                listOfProjectiles.RemoveAt(i);
                i--;
            }
        }
    }

    public int getProjectileID()
    {
        int idtu = currentID;
        currentID++;
        return idtu;
    }

    public void addProjectile(Projectile projectile)
    {
        listOfProjectiles.Add(projectile);
    }

    public IEnumerator FadeAndDestroy(float fadeTime, GameObject projectileGO)
    {
        // Removing the body and circle collider first stops movement and further trigger hits
        // during the fade.
        Destroy(projectileGO.GetComponent<Rigidbody2D>()); Destroy(projectileGO.GetComponent<CircleCollider2D>());

        float elapsedTime = 0;
        float initInt = 0;

        if (projectileGO.TryGetComponent(out Light2D lightComponent)) initInt = lightComponent.intensity;
        
        while (elapsedTime < fadeTime)
        {
            elapsedTime += Time.deltaTime;

            // Intensity falls linearly, e.g. 1.2 with fadeTime 3 is 0.6 after 1.5 s. Without a
            // Light2D the loop only waits.
            if (lightComponent) lightComponent.intensity = initInt * (1 - elapsedTime / fadeTime);

            yield return null;
        }
        Destroy(projectileGO);
    }

    public void StartFadeAndDestroy(float fadeTime, GameObject projectileGO)
    {
        StartCoroutine(FadeAndDestroy(fadeTime, projectileGO));

    }

}
