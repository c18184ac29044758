/*
 * Holds one label reference for a formation line.
 */
using UnityEngine;

public class Formationline : BaseMonoBehaviour
{
    public UILabel m_label;
}
