/*
 * Resolves the player's A/B cohort once at Start. The cohort name from DalmevanSauce is mapped to
 * its position in SpecialCohortNames; an empty name or a name missing from the list both give
 * index 0. OnCohortIndexSet then tells listeners that the index is ready. Readers use
 * FinalCohortIndex, where the inspector override wins over the resolved value.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Dalmevan.Sauce;

public class ZalbeViaCohortManager : MonoBehaviour
{
    static private ZalbeViaCohortManager _instance = null;

    public bool ShouldOverrideCohortIndex = false;
    public int OverrideCohortIndexValue = 0;

    /// <summary>
    /// -1 means not yet resolved; if FinalCohortIndex is read before Start, it forces this to 0.
    /// </summary>
    public int CohortIndex = -1;

    public SafeEvent OnCohortIndexSet = new SafeEvent();

    public List<string> SpecialCohortNames = new List<string>();

    public static ZalbeViaCohortManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<ZalbeViaCohortManager>();
            }

            return _instance;
        }
    }

    #region Dalmevan Cohort Test Menu

    [ContextMenu("ShowDalmevanCohortDebugMenu")]
    public void ShowDalmevanCohortDebugMenu()
    {
        DalmevanSauce.ShowCohortDebugMenu();
    }

    #endregion Dalmevan Cohort Test Menu

    public int FinalCohortIndex
    {
        get
        {
	        if (ShouldOverrideCohortIndex)
	        {
		        return OverrideCohortIndexValue;
	        }

            if (CohortIndex == -1)
            {
                Debug.LogError("EXO - BelvarenCohortManager - CohortIndex not yet set, setting to 0");
                CohortIndex = 0;
            }

            return CohortIndex;
        }
    }

    private void Start()
    {
        string cohortName = DalmevanSauce.GetPlayerCohort();

	    if (string.IsNullOrEmpty(cohortName))
	    {
		    CohortIndex = 0;
	    }
	    else
	    {
		    // Example: with SpecialCohortNames ["a", "b"], the name "b" gives 1 and "c" gives -1,
		    // which falls to 0 below.
		    int cohortIndex = SpecialCohortNames.IndexOf(cohortName);

		    if (cohortIndex == -1)
		    {
			    Debug.LogError("EXO - BelvarenCohortManager - Invalid Cohort Name \"" + cohortName + "\", setting cohort index to 0");
			    CohortIndex = 0;
		    }
		    else
		    {
			    CohortIndex = cohortIndex;
		    }
	    }

        Debug.LogWarning("EXO - ZalbeViaCohortManager - Cohort Index = " + CohortIndex);

	    OnCohortIndexSet.Invoke();
    }
}
