/*
 * Holds five highlight objects of the main interface and lets other code show or hide each one.
 * Every Open method sets its matching object active when beOpen is true and inactive otherwise.
 */
using UnityEngine;

public class LightControl : MonoBehaviour {

    /// <summary>
    /// Assigned in the inspector. Each Open method uses its field without a null check, so all five
    /// must be set before any of them is called.
    /// </summary>
    public GameObject m_objAtheleticsLight;
    public GameObject m_objMissionLight;
    public GameObject m_objScrollLight;
    public GameObject m_objSocialLight;
    public GameObject m_objStrengthenLight;

    // Use this for initialization
    void Start()
    {
    }

    public void OpenAtheleticsLight(bool beOpen)
    {
        if (beOpen)
            m_objAtheleticsLight.gameObject.SetActive(true);
        else
            m_objAtheleticsLight.gameObject.SetActive(false);
    }

    public void OpenMissionLight(bool beOpen)
    {
        if (beOpen)
            m_objMissionLight.gameObject.SetActive(true);
        else
            m_objMissionLight.gameObject.SetActive(false);
    }

    public void OpenScrollLight(bool beOpen)
    {
        if (beOpen)
            m_objScrollLight.gameObject.SetActive(true);
        else
            m_objScrollLight.gameObject.SetActive(false);
    }

    public void OpenSocialsLight(bool beOpen)
    {
        if (beOpen)
            m_objSocialLight.gameObject.SetActive(true);
        else
            m_objSocialLight.gameObject.SetActive(false);
    }

    public void OpenStrengthenLight(bool beOpen)
    {
        if (beOpen)
            m_objStrengthenLight.gameObject.SetActive(true);
        else
            m_objStrengthenLight.gameObject.SetActive(false);
    }
}
