/*
 * Spawns prefab cubes on a fixed interval until the tracked count reaches the cap. Each cube is
 * placed as a child at this object's position. Cubes are destroyed through RemoveCube, which frees
 * room for new spawns.
 */
using System.Collections.Generic;
using UnityEngine;
using Revolve.Utility.MonoBehaviour;
using Revolve.Utility.Transform;
using UniRx;
using UniRx.Triggers;

public class CubeCreater : SingletonMonoBehaviour<CubeCreater>
{
    public GameObject CubePrefab;
    public int CubeMaxCount = 10;
    public float Timing = 0.5f;

    List<GameObject> cubes = new List<GameObject>();

    protected override void OnStart()
    {
        // The interval keeps ticking once the cap is reached; the Where filter only skips ticks.
        // Spawning therefore resumes as soon as RemoveCube lowers the count.
        Observable.Interval(System.TimeSpan.FromSeconds(Timing)).Where(_ => cubes.Count < CubeMaxCount).Subscribe(x =>
        {
            AddCube();
        });
    }

    void AddCube()
    {
        var cube = Instantiate(CubePrefab);
        cube.transform.SetParent(transform);
        cube.transform.position = transform.position;
        cube.transform.LeapRotate(new Vector3(Random.Range(0f, 360f), Random.Range(0f, 360f), Random.Range(0f, 360f)),1);
        cubes.Add(cube);
    }

    public void RemoveCube(GameObject childObject)
    {
        cubes.Remove(childObject);
        Destroy(childObject);
    }
}
