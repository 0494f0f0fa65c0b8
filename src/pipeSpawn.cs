/*
 * Spawns a pipe at this object's x position and a random height every spawnRate seconds, except
 * while the game is on the title screen.
 */
using UnityEngine;

public class pipeSpawn : MonoBehaviour
{
    public GameObject pipe;
    public float spawnRate = 17;
    public float heightOffset = 30;
    private float timer = 0;
    public logicScript logic;

    // Start is called before the first frame update
    void Start()
    {
        logic = GameObject.FindGameObjectWithTag("Logic").GetComponent<logicScript>();
    }

    // Update is called once per frame
    void Update()
    {
        if (!logic.restartGameLoop)
        {
            if (timer < spawnRate)
            {
                timer += Time.deltaTime;
            }
            else
            {
                spawnPipe();
                // The timer is reset after each spawn, and any time past spawnRate is dropped.
                timer = 0;
            }
        }
    }

    private void spawnPipe()
    {
        float lowestPoint = -7;
        float heighestPoint = 10;

        // Random.Range with float arguments gives a height between -7 and 10 inclusive.
        Instantiate(pipe, new Vector3(transform.position.x, Random.Range(lowestPoint, heighestPoint), 0), transform.rotation);
    }
}
