/*
 * Names three notification permission states: undecided, granted and refused.
 */
using UnityEngine;

public enum OSNotificationPermission {
  NotDetermined,
  Authorized,
  Denied,
}
