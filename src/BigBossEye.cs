/*
 * Keeps a serialized BigBoss reference; its Start and Update are empty.
 */
using UnityEngine;

namespace Splash
{
  public class BigBossEye : MonoBehaviour
  {
    [SerializeField] private BigBoss bigBoss;

    void Start()
    {

    }


    void Update()
    {

    }
  }
}
