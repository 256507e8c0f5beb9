using UnityEngine;

// Unit of another player: shows a copy of its type's model, only where the local fog is open.
public class NetworkUnit : Unit
{
    GameObject _model;

    public GameObject model
    {
        get { return _model; }
        set { _model = Instantiate(value, transform); }
    }

    private void Start()
    {
        UpdateVisibility();
    }

    public void UpdateVisibility()
    {
        Vector2Int pos = GameManager.instance.ToVector2Int(transform.position);
        _model.SetActive(!GameManager.instance.player.clouds[pos.x, pos.y].gameObject.activeSelf);
    }

    protected override void StopMoving()
    {
        base.StopMoving();
        UpdateVisibility();
    }
}
