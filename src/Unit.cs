/*
 * Provides the base for movable units. MoveTo starts a coroutine that stores targetPos and sets
 * moveDuration to 0.25 s per whole unit of distance. It then calls StartMoving, which by default
 * turns the mesh toward the move direction. Next it tweens the position while hopping once per
 * unit. After moveDuration it calls StopMoving, which by default snaps to targetPos. Subclasses
 * can override both hooks.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public abstract class Unit : Interacable
{
    [HideInInspector]
    public int _key;


    protected Vector3 targetPos;
    protected float moveDuration;

    GameObject mesh{
        get
        {
            // Each access searches again for the first child with a MeshRenderer.
            return GetComponentInChildren<MeshRenderer>().gameObject;
        }
    }

    private void UpdateRotation(Vector3 oldPos)
    {

        Vector3 dir = targetPos - oldPos;
        // The move is reduced to signs on x and z, but y is kept. Any height change therefore
        // matches none of the cases, and the facing stays unchanged.
        if (dir.x > 0) dir.x = 1;
        if (dir.x < 0) dir.x = -1;
        if (dir.z > 0) dir.z = 1;
        if (dir.z < 0) dir.z = -1;



        // Eight directions map to four facings. (1,0,-1) turns to 180 like (1,0,0), (1,0,1) to 90,
        // and (-1,0,1) to 0.
        if (dir.Equals(new Vector3(-1, 0, 0)))
        {
            Rotate(Vector3.zero);
        }
        else if (dir.Equals(new Vector3(-1, 0, 1)))
        {
            Rotate(Vector3.zero);
        }
        else if (dir.Equals(new Vector3(1, 0, 0)))
        {
            Rotate(new Vector3(0,180,0));
        }else if(dir.Equals(new Vector3(1, 0, -1)))
        {
            Rotate(new Vector3(0, 180, 0));
        }
        else if (dir.Equals(new Vector3(0, 0, -1)))
        {
            Rotate(new Vector3(0, 270, 0));
        }
        else if (dir.Equals(new Vector3(-1, 0, -1)))
        {
            Rotate(new Vector3(0, 270, 0));
        }
        else if (dir.Equals(new Vector3(0, 0, 1)))
        {
            Rotate(new Vector3(0, 90, 0));
        }
        else if (dir.Equals(new Vector3(1, 0, 1)))
        {
            Rotate(new Vector3(0, 90, 0));
        }
    }

    void Rotate(Vector3 rotation)
    {
        LeanTween.rotate(mesh, rotation, 0.1f).setEaseInOutQuad();
    }

    public void MoveTo(Vector3 pos)
    {
        StartCoroutine(_moveTo(pos));
    }

    protected virtual void StartMoving()
    {
        UpdateRotation(transform.position);
    }

    protected virtual void StopMoving()
    {
        transform.position = targetPos;
    }

    IEnumerator _moveTo(Vector3 pos)
    {
        targetPos = pos;

        // The distance is truncated. A move of 2.9 units counts as 2 and lasts 0.5 s, and a move
        // of 0.9 lasts 0 s with no hop.
        int distance = (int)Vector3.Distance(transform.position, pos);
        moveDuration = 0.25f * distance;

        StartMoving();
        LeanTween.move(gameObject, targetPos, moveDuration).setEaseInOutQuad();
        // One hop per tile: each half hop lasts duration / 2 / distance; a distance of zero
        // makes no hop.
        if (distance > 0)
            LeanTween.moveY(gameObject, transform.position.y + 0.3f, (moveDuration / 2) / distance).setEaseInOutQuad().setLoopPingPong(distance);


        yield return new WaitForSeconds(moveDuration);

        StopMoving();
    }
}
