/*
 * The "item boost" logo shown on the result screen when the quest was boosted.
 */
using UnityEngine;

public class LogoItemBoost : Logo
{
}
