/*
 * Scene settings for ground width, coin frequency and difficulty, published through Instance when
 * Awake runs.
 */
using UnityEngine;

public class GameManager : MonoBehaviour
{
    public static GameManager Instance;
    public float groundWidth;
    public float coinFrequency;
    public float difficulty;
    void Awake()
    {
        Instance = this;
    }
}
