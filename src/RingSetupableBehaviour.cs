/*
 * Places the rings for a level. The level index seeds Unity's random generator, which picks a mode
 * entry, a shared yaw, a start height between the cylinder limits and a start direction; then it
 * spawns that mode's ring count, each moving up and down within those limits. Each ring builds its
 * arc model one frame after it spawns, and Clear destroys every ring recorded so far.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
[System.Serializable]
public class RingModeData
{
    public int RingCount;
    public float UpDownSpeed = 1;
}
public class RingSetupableBehaviour : GameplaySetupableBehaviour
{
    [Header("Edit-time")]
    public GameObject RingPrefab;

    public bool OverrideSkipEmptyData = false;

    [Header("Modes")]
    public List<RingModeData> RingModeDataList = new List<RingModeData>();

    public Transform CylinderRootTransform;
    public float CylinderFullHeight = 4f;

    public float MinOffset = 0.15f;
    public float MaxOffset = 0.15f;

    [Header("Runtime")]
    public List<GameObject> RingInstanceList = new List<GameObject>();

    public override void SetupForLevelIndex(int levelIndex)
    {
        Debug.Log("Ring SetupForLevelIndex");

        // The previous generator state is saved and restored at the end, so seeding by level does
        // not change random values drawn elsewhere.
        Random.State initialState = Random.state;
        // Seeding with the level index gives the same mode, rotation, height and direction each
        // time that level is set up.
        Random.InitState(levelIndex);

        int randomCount = RingModeDataList.Count;

        // Skipping excludes entry 0 from the pick. Example with 4 entries: Range(0, 3) gives 0 to
        // 2, shifted to 1 to 3.
        if (OverrideSkipEmptyData)
        {
            randomCount -= 1;
        }

        int modeDataIndex = Random.Range(0, randomCount);

        if (OverrideSkipEmptyData)
        {
            modeDataIndex += 1;
        }

        var data = RingModeDataList[modeDataIndex];

        var parent = transform;
        var rotation = Quaternion.Euler(0f, Random.Range(0f, 360f), 0f);

        float minY = CylinderRootTransform.position.y;
        float maxY = minY + CylinderFullHeight * GameplayManager.Instance.CurrentActiveScale;

        minY += MinOffset;
        maxY -= MaxOffset;

        var randomHeightPosition = new Vector3(0f, Random.Range(minY, maxY), 0f);

        float randomStartSign = Random.value < .5f ? -1f : 1f;

        // All rings of one setup share the same start position, rotation, limits, speed and start
        // sign.
        for (int i = 0; i < data.RingCount; i++)
        {
            var go = Instantiate(RingPrefab, randomHeightPosition, rotation, parent);
            go.GetComponent<ObjectMoverPhysics>().Setup(minY, maxY, data.UpDownSpeed, randomStartSign);

            // Recorded so Clear can destroy it.
            RingInstanceList.Add(go);

            StartCoroutine(GenerateAfterFrame(go));
        }

        Random.state = initialState;
    }

    private IEnumerator GenerateAfterFrame(GameObject go)
    {
        yield return null;

        go.GetComponent<GenerateArcModel>().Generate();
    }

    public override void Clear()
    {
        for (int i = 0; i < RingInstanceList.Count; i++)
        {
            Destroy(RingInstanceList[i]);
        }

        // Destroy takes effect at the end of the frame; the list is emptied now so later setups
        // start from no rings.
        RingInstanceList.Clear();
    }

    public override void SetSkipEmptyData(bool value)
    {
        OverrideSkipEmptyData = value;
    }
}
