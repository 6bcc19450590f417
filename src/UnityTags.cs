using UnityEngine;

public static class UnityTags{

    /// <summary>
    /// Values are layer bit masks (1 &lt;&lt; layer index), not layer indices: Default = 1 is layer
    /// 0. Use LayerEnumToIndex where an index is needed.
    /// </summary>
    public enum LayerEnum{
        Default = 1,
        TransparentFX = 2,
        Ignore_Raycast = 4,
        Water = 16,
        UI=32,
        BG=256,
        Monster=512,
        Effect=1024,
        BackGround=2048,
        Card=4096,
        CardIcon=8192,
        Frame=(1<<14),
        LegendEffect = (1<<15),
        Collision = (1 << 16),
        SparkText = (1 << 17),
		Text = (1 << 18),
    }

    public enum SortingLayerEnum{
        Default = 0,
    }
    public static class Tags{
        public const string UNTAGGED = "Untagged";
        public const string RESPAWN = "Respawn";
        public const string FINISH = "Finish";
        public const string EDITORONLY = "EditorOnly";
        public const string MAINCAMERA = "MainCamera";
        public const string PLAYER = "Player";
        public const string GAMECONTROLLER = "GameController";
        public const string FIELDCAMERA = "FieldCamera";
        public const string FIELD = "Field";
        public const string FIELDEFFECTHIT = "FieldEffectHit";
    }

    /// <summary>
    /// Converts a single-bit mask back to its layer index, e.g. Card 4096 gives 12 and Frame
    /// (1&lt;&lt;14) gives 14.
    /// </summary>
    public static int LayerEnumToIndex(LayerEnum layer){
        return (int)(Mathf.Log((int)layer) / Mathf.Log(2));
    }
}
