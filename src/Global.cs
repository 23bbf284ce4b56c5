using UnityEngine;

public interface IAction
{
    void Do();
}

public interface IEnemy
{
    /// <summary>
    /// Callers pass damage, knockback strength and the position of the hit.
    /// </summary>
    void OnDamageTaken(float damageHp, float hitBack, Vector2 hitPosition);
}

public enum MonsterMoveType
{
    Line,
}

public enum PipelineState
{
    CanMove,
    Disable,
    Final,
    Collect,
    Discard,
}

public enum ResourceType
{
    /// <summary>
    /// Numbering starts at 1, so the default value 0 names no resource.
    /// </summary>
    Oil = 1,
}
