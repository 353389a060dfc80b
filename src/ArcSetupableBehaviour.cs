using UnityEngine;
using System.Collections.Generic;
using System.Collections;

/***
    Logique pour ajouter des arcs Ã  un niveau ğŸŒˆğŸª

    RÃ‰SUMÃ‰:
    - Des arcs peuvent ou ne peuvent pas apparaÃ®tre
    - Il peut y avoir d'habitude un arc,
        mais il peut y en avoir extremement rarement 2.
    - Maximum 2 arcs ğŸŒˆ
    - Il faut qu'il y a une distance minimale en y entre les 2 arcs

    Ce systeme va gerer l'apparition des " obstacles " 
    influant sur le gameplay de chaque level.
                **/



public class ArcSetupableBehaviour : GameplaySetupableBehaviour
{
    [Header("Edit-time")]
    public GameObject ArcPrefab;

    // Change this in the inspector to skip empty/zero arcs in ArcModeDataList
    // For testing purpose.
    public bool OverrideSkipEmptyData = false;

    public Transform CylinderRootTransform;

    public float CylinderFullHeight = 4;

    public List<float> AllowedAnglesList = new List<float>() { 30, 45, 60, 75, 90 };
    public Vector2 ArcYRange = new Vector2(0.15f, 0.85f);
    // The min between 2 arcs
    public float ArcYSpacing = 0.15f;

    [Header("Custom Modes")]
    public List<int> CustomArcModesList = new List<int>() { 0, 0, 0, 0, 0, 1, 2 };

    [Header("Modes")]
    public List<ArcModeData> ArcModeDataList = new List<ArcModeData>();

    [Header("Runtime")]
    // Only used to keep track of arcs...
    public List<GameObject> ArcInstanceList = new List<GameObject>();

    public override void SetupForLevelIndex(int levelIndex)
    {
        // Avoid affecting other behaviours...
        Random.State originalState = Random.state;
        Random.InitState(levelIndex);
        int modeCount = ArcModeDataList.Count;
        // If we skip the empty modes, set it below 1
        if (OverrideSkipEmptyData)
        {
            modeCount -= 1;
        }
        int modeChoice = Random.Range(0, modeCount);
        // If we skip the empty modes, we need to skip the first one index
        if (OverrideSkipEmptyData)
        {
            modeChoice += 1;
        }
        // On force certains niveaux a avoir des arcs en particulier..
        if (levelIndex < CustomArcModesList.Count)
        {
            modeChoice = CustomArcModesList[levelIndex];
        }

        ArcModeData modeData = ArcModeDataList[modeChoice];
        // Y positions in the arc range, but expressed in 0-1.
        List<float> arcModeYList = new List<float>();

        // Will be the same for all arcs...
        float currentAngleSpan = AllowedAnglesList[Random.Range(0, AllowedAnglesList.Count)];

        for (int i = 0; i < modeData.ArcCount; i++)
        {
            Vector3 spawnPosition = new Vector3(0, 0, 0);
            // Un arc random pas trop en haut ou trop en bas sur le grand tes
            if (modeData.ArcCount == 1)
            {
                spawnPosition.y = Random.Range(ArcYRange.x, ArcYRange.y);
            }
            // Les 2 arcs doivent pas etre a la meme place et toucher
            // parce que des joueurs ont trop de la chance
            else if (modeData.ArcCount == 2)
            {
                // Pas de spacing pour le premier arc, random sur tout la range...
                if (i == 0)
                {
                    spawnPosition.y = Random.Range(ArcYRange.x, ArcYRange.y);
                }
                // Le deuxieme arc spawn du cote le plus loin de l'arc precedent,
                // avec au moins ArcYSpacing d'ecart.
                else
                {
                    float lastArcY = arcModeYList[i - 1];
                    float lastDiffToMin = Mathf.Abs(lastArcY - ArcYRange.x);
                    float lastDiffToMax = Mathf.Abs(ArcYRange.y - lastArcY);
                    // Random en 0 et y-spacing
                    if (lastDiffToMin > lastDiffToMax)
                    {
                        spawnPosition.y = Random.Range(ArcYRange.x, lastArcY - ArcYSpacing);
                    }
                    // Entre y+spacing et 1
                    else
                    {
                        spawnPosition.y = Random.Range(lastArcY + ArcYSpacing, ArcYRange.y);
                    }

                }
            }

            // Temps pour le spacing...
            arcModeYList.Add(spawnPosition.y);
            // Scale by Cylinder...
            float cylinderDownYPosition = CylinderRootTransform.position.y;
            float cylinderUpYPosition = cylinderDownYPosition + CylinderFullHeight * GameplayManager.Instance.CurrentActiveScale;
            spawnPosition.y = Mathf.Lerp(cylinderDownYPosition, cylinderUpYPosition, spawnPosition.y);

            int objectRotationDirection = TapPositionTracker.Instance.CurrentTapHalfDifference >= 0 ? 1 : -1;

            float rotationAngle = 0f;
            if (!modeData.Synced)
            {
                // Le 2e arc doit être à l'opposé du premier arc...
                if (i == 1)
                {
                    rotationAngle = 180f;
                }
            }

            if (objectRotationDirection > 0)
            {
                rotationAngle += 180;
            }

            Quaternion rotation = Quaternion.Euler(0f, rotationAngle, 0);

            // Instantiate Arc Prefab and Generate Mesh...
            GameObject arcInstance = Instantiate(ArcPrefab, spawnPosition, rotation, transform);
            ArcInstanceList.Add(arcInstance);

            // Rotation opposee a la direction du tap
            ObjectRotatorPhysics rotator = arcInstance.GetComponent<ObjectRotatorPhysics>();
            rotator.RotationSpeed = new Vector3(0, -objectRotationDirection * modeData.RotationSpeed, 0);

            StartCoroutine(GenerateAfterFrame(arcInstance, currentAngleSpan));
        }

        // Restore the original random state
        Random.state = originalState;
    }

    IEnumerator GenerateAfterFrame(GameObject go, float angleSpan)
    {
        yield return null;

        GenerateArcModel arcModel = go.GetComponent<GenerateArcModel>();
        arcModel.StartAngle = 0;
        arcModel.EndAngle = angleSpan;
        arcModel.Generate();
    }

    public override void Clear()
    {
        for (int i = 0; i < ArcInstanceList.Count; i++)
        {
            Destroy(ArcInstanceList[i]);
        }
        ArcInstanceList.Clear();
    }

    public override void SetSkipEmptyData(bool value)
    {
        OverrideSkipEmptyData = value;
    }
}
