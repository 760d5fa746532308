/*
 * Simulates a wildfire over a 400 by 400 grid of trees placed by raycasting onto terrain, and
 * draws each tree as one particle of a single mesh particle system. InitiateForest builds the grid
 * with CreateForest and then emits the particles with DisplayForest. InitiateFire or
 * InitiateFireAtLocation then marks a patch as burning and sets the burning flag. While that flag
 * is set, Update runs BurnNext about once per second of game time; each run spreads fire to
 * neighbours by weather-driven chance and turns old fires dead. DropWaterAtLocation wets trees
 * around a point and reports what changed, while the query methods find trees near a point, and
 * each tree's particleIndex links its grid cell to its particle so colours can be rewritten after
 * each change.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ForestDataGenerator : MonoBehaviour
{
    public AgentManager AM;
    public EnvDataManager EDM;
    public CityGenerator CG;
    GameObject fireContainer;
    GameObject fireSmokeContainer;
    List<GameObject> allFires = new List<GameObject>();
    /// <summary>
    /// Smoke effects made by the fire-start methods and BurnNext; DestroyAllFiresAndSmoke destroys
    /// them all on reset.
    /// </summary>
    Queue<GameObject> allFireAndSmoke = new Queue<GameObject>();
    public GameObject fireEffect;
    public GameObject smokeEffect;
    public Mesh mesh;
    public Material mat;
    [Range(0f, 10f)]
    public float fireSpreadSpeed = 1;
    /// <summary>
    /// Grid size and spacing set halfSize in Awake and maxParticles in DisplayForest; 400 cells 3
    /// units apart give a 1200-unit square.
    /// </summary>
    private int treeCountX = 400;
    private int treeCountY = 400;
    private int distanceBetweenTrees = 3;
    ParticleSystem system;
    /// <summary>
    /// Scratch buffer that is refilled from the particle system before every colour change and
    /// written back with SetParticles.
    /// </summary>
    ParticleSystem.Particle[] m_Particles;
    int numParticlesAlive;
    public bool performanceMode;
    /// <summary>
    /// Indexed [i, j] with i along x and j along z; cell (i, j) sits near local (i*3 - halfSize,
    /// j*3 - halfSize) before jitter.
    /// </summary>
    public TreeData[,] forestArray;
    /// <summary>
    /// Trees lit during the last several steps, oldest first; BurnNext both spreads from this list
    /// and rebuilds it.
    /// </summary>
    public List<TreeIndexes> burningIndexes;
    /// <summary>
    /// Trees wetted by the latest drop, with their old and new states, read by
    /// CountTreeTransitions.
    /// </summary>
    public List<TreeIndexes> wateredIndexes;
    public int halfSize;
    public bool burning = false;
    bool burnCoroutineRunning = false;
    /// <summary>
    /// True until the first InitiateForest, so the first build skips ResetForest, which needs a
    /// particle system to exist.
    /// </summary>
    bool reset = true;
    /// <summary>
    /// World position of the grandparent transform; subtracting it from a tree's position gives
    /// localPosition.
    /// </summary>
    Vector3 parentInWorld;
    public bool initiateFireAtRandom;

    /// <summary>
    /// New ignitions per BurnNext step, with the start patch as the first entry; BurnNext keeps at
    /// most 10 entries and uses the front one to retire the oldest trees.
    /// </summary>
    public List<int> burningCountHistory = new List<int>();


    private void Awake()
    {
        performanceMode = SceneManager.Instance.training;

        // With 400 trees 3 units apart, halfSize is 600, so cell centres span local x and z from
        // -600 to 597.
        halfSize = (int)(treeCountX * distanceBetweenTrees / 2.0f);
        forestArray = new TreeData[treeCountX, treeCountY];

        fireContainer = new GameObject("Fire Container");
        fireContainer.transform.parent = transform;

        fireSmokeContainer = new GameObject("Fire & Smoke Container");
        fireSmokeContainer.transform.parent = transform;

        // Needs a parent to exist; only the grandparent is optional.
        if (transform.parent.transform.parent)
        {
            parentInWorld = transform.parent.transform.parent.position;
        }
        else
        {
            parentInWorld = Vector3.zero;
        }

        burningIndexes = new List<TreeIndexes>();
    }


    public void InitiateForest()
    {
        if (!reset) { ResetForest(); }

        // CreateForest must run before DisplayForest, because emission reads each tree's state.
        CreateForest();
        DisplayForest();

        reset = false;
    }

    /// <summary>
    /// Returns the generator to its unbuilt state: empties the grid and history, destroys the
    /// particle system object so DisplayForest can make a new one, stops any fire, and destroys
    /// spawned effects. Clearing burnCoroutineRunning lets Update start a new step once burning is
    /// set again.
    /// </summary>
    private void ResetForest()
    {
        System.Array.Clear(forestArray, 0, forestArray.Length);
        forestArray = new TreeData[treeCountX, treeCountY];

        burningCountHistory.Clear();
        burningCountHistory = new List<int>();

        if (m_Particles != null) { System.Array.Clear(m_Particles, 0, m_Particles.Length); }
        // Needs DisplayForest to have run, since system is dereferenced here.
        DestroyImmediate(system.gameObject);
        numParticlesAlive = 0;

        if (burningIndexes != null) { burningIndexes.Clear(); }
        burning = false;
        burnCoroutineRunning = false;

        DestroyAllFires();
        DestroyAllFiresAndSmoke();
    }

    void Update()
    {
        // BurnNext sets burnCoroutineRunning before its first yield, so the flag is already true
        // when StartCoroutine returns and the next frame does not start a second step. The city
        // check runs once for each step started.
        if (burning && !burnCoroutineRunning)
        {
            StartCoroutine(BurnNext());
            CG.CheckCloseTreeBurning();
        }
    }



    public void InitiateFire()
    {
        InitiateFireEnvProbability();

        burning = true;
    }

    /// <summary>
    /// Picks a start from trees sampled at every 10th row and column, up to 1600 of them, that lie
    /// more than 300 units from the city on x and z. Each is scored as humidity plus inverted
    /// temperature plus overcast. The lowest score, meaning dry, hot and clear, wins, and every
    /// existing tree in the 5 by 5 block around it catches fire. If no sampled tree qualifies,
    /// ElementAt(0) throws.
    /// </summary>
    public void InitiateFireEnvProbability()
    {
        Dictionary<TreeIndexes, float> probabilities = new Dictionary<TreeIndexes, float>();

        for (int i = 0; i < forestArray.GetLength(0); i += 10)
        {
            for (int j = 0; j < forestArray.GetLength(1); j += 10)
            {
                if (forestArray[i, j].state == TreeState.existing && Vector3.Distance(new Vector3(forestArray[i, j].localPosition.x, 5, forestArray[i, j].localPosition.z), CG.currentCityLocation) > 300)
                {
                    Vector3 lp = forestArray[i, j].localPosition;

                    float humidity = EDM.humidity.GetDataAtLocation(lp);//0-1
                    // Remap flips 0..1 to 1..0, so a hot cell with 0.8 adds only 0.2 to the score.
                    float temperature = Remap(EDM.temperature.GetDataAtLocation(lp), 0, 1, 1, 0);//0-1
                    float overcast = EDM.overcast.GetDataAtLocation(lp);//0-1 

                    float probability = humidity + temperature + overcast;

                    probabilities.Add(new TreeIndexes(i, j), probability);
                }
            }
        }

        // Ascending order, so the first entry has the lowest score.
        var sortedTrees = from entry in probabilities orderby entry.Value select entry;

        int startI = sortedTrees.ElementAt(0).Key.i;
        int startJ = sortedTrees.ElementAt(0).Key.j;

        burningIndexes = BurnNNeighbourIndexes(2, startI, startJ, true);

        // A 5 by 5 block holds at most 25 trees. With fewer than 15, the search walks the sorted
        // list until a block holds more than 15, or it ends on the last candidate's block if none
        // does.
        if (burningIndexes.Count < 15)
        {
            foreach (KeyValuePair<TreeIndexes, float> pair in sortedTrees)
            {
                startI = pair.Key.i;
                startJ = pair.Key.j;

                burningIndexes = BurnNNeighbourIndexes(2, startI, startJ, true);

                if (burningIndexes.Count > 15)
                {
                    break;
                }
            }
        }

        // Trees are marked burning only after the search, because BurnNNeighbourIndexes with init
        // only gathers existing trees and changes nothing.
        for (int i = 0; i < burningIndexes.Count; i++)
        {
            forestArray[burningIndexes[i].i, burningIndexes[i].j].state = TreeState.burning;
        }
        burningCountHistory.Add(burningIndexes.Count);

        //mark original
        CastRayN(startI, startJ, Color.blue, 2);

        if (!performanceMode)
        {
            GameObject smE = Instantiate(smokeEffect, forestArray[startI, startJ].position, Quaternion.identity, fireSmokeContainer.transform);
            allFireAndSmoke.Enqueue(smE);
        }

        // The buffer is sized to maxParticles; GetParticles fills it and returns how many are
        // alive, which SetParticles then writes back.
        m_Particles = new ParticleSystem.Particle[system.main.maxParticles];
        numParticlesAlive = system.GetParticles(m_Particles);

        //set colour to black
        for (int i = 0; i < burningIndexes.Count; i++)
        {
            // particleIndex matches the particle order because DoEmit emits one particle per
            // existing tree in the same i-then-j order in which CreateForest counted them.
            int particleIndex = forestArray[burningIndexes[i].i, burningIndexes[i].j].particleIndex;
            m_Particles[particleIndex].startColor = new Color(0f, 0f, 0f, 1f);
        }

        system.SetParticles(m_Particles, numParticlesAlive);

        burning = true;
    }

    /// <summary>
    /// Starts a fire of exactly burnTreeCount trees near a random point around location, retrying
    /// until the patch lies at least 300 units from the city. Each retry moves location by up to
    /// 400 units on x and z from where the last retry ended, so the search drifts as a random walk.
    /// The patch grows breadth-first from the nearest existing tree, so it stays connected on the
    /// grid.
    /// </summary>
    public void InitiateFireAtLocation(Vector3 location, int burnTreeCount)
    {
        TreeData closestTree = new TreeData(TreeState.notExisting);
        // MinValue makes the loop run at least once whatever burnTreeCount is.
        float distanceToCity = float.MinValue;


        burningIndexes = new List<TreeIndexes>();
        while (burningIndexes.Count < burnTreeCount || distanceToCity < 300)
        {
            location.x = location.x + Random.Range(-400f, 400f);
            location.z = location.z + Random.Range(-400f, 400f);

            closestTree = GetLocationOfClosestTreeBFS(location, TreeState.existing);
            CastRayN(closestTree.indexes.i, closestTree.indexes.j, Color.blue, 2);
            distanceToCity = Vector3.Distance(new Vector3(closestTree.localPosition.x, 5, closestTree.localPosition.z), CG.currentCityLocation);
            // Returns only when burnTreeCount trees are found, so the count condition holds after
            // each pass; if the whole grid holds fewer trees, its queue empties and Dequeue
            // throws.
            burningIndexes = BurnNNeighbourIndexesBFS(closestTree.indexes.i, closestTree.indexes.j, burnTreeCount);
        }


        int startI = closestTree.indexes.i;
        int startJ = closestTree.indexes.j;


        for (int i = 0; i < burningIndexes.Count; i++)
        {
            forestArray[burningIndexes[i].i, burningIndexes[i].j].state = TreeState.burning;
        }
        burningCountHistory.Add(burningIndexes.Count);

        //mark original
        CastRayN(startI, startJ, Color.blue, 2);

        if (!performanceMode)
        {
            GameObject smE = Instantiate(smokeEffect, forestArray[startI, startJ].position, Quaternion.identity, fireSmokeContainer.transform);
            allFireAndSmoke.Enqueue(smE);
        }

        m_Particles = new ParticleSystem.Particle[system.main.maxParticles];
        numParticlesAlive = system.GetParticles(m_Particles);

        //set colour closer to red
        for (int i = 0; i < burningIndexes.Count; i++)
        {
            int particleIndex = forestArray[burningIndexes[i].i, burningIndexes[i].j].particleIndex;
            m_Particles[particleIndex].startColor = new Color(1f, 0f, 0f, 1f);
        }

        system.SetParticles(m_Particles, numParticlesAlive);

        burning = true;
    }

    /// <summary>
    /// Wets every existing or burning tree within 30 units of location (10 layers at 3-unit
    /// spacing, searched in a 21 by 21 block), tints those trees cyan, and returns the newly wetted
    /// healthy trees and the put-out burning trees as two counts.
    /// </summary>
    public int[] DropWaterAtLocation(Vector3 location)
    {
        // Maps x from -600..600 onto 0..399 and floors the result; x = 0 gives 199.5, so i = 199.
        // Points outside the forest clamp to the edge.
        int i = Mathf.Clamp(Mathf.FloorToInt(Remap(location.x, -halfSize, halfSize, 0, treeCountX - 1)),0,treeCountX - 1);
        int j = Mathf.Clamp(Mathf.FloorToInt(Remap(location.z, -halfSize, halfSize, 0, treeCountY - 1)), 0, treeCountY - 1);

        wateredIndexes = WaterNNeighbourIndexes(10, i, j, location);

        m_Particles = new ParticleSystem.Particle[system.main.maxParticles];
        numParticlesAlive = system.GetParticles(m_Particles);

        //set colour to cyan
        for (int k = 0; k < wateredIndexes.Count; k++)
        {
            int particleIndex = forestArray[wateredIndexes[k].i, wateredIndexes[k].j].particleIndex;
            m_Particles[particleIndex].startColor = new Color(0f, 1f, 1f, 1f);
        }

        system.SetParticles(m_Particles, numParticlesAlive);
        return CountTreeTransitions();
    }

    /// <summary>
    /// Counts from the latest watering: slot 0 holds existing-to-wet changes and slot 1 holds
    /// burning-to-wet changes. WaterNNeighbourIndexes adds only these two kinds, so the slots sum
    /// to its count.
    /// </summary>
    public int[] CountTreeTransitions()
    {
        int[] r = new int[2];

        for (int i = 0; i < wateredIndexes.Count; i++)
        {
            if (wateredIndexes[i].oldState == TreeState.existing && wateredIndexes[i].newState == TreeState.wet)
            {
                r[0]++;
            }
            if (wateredIndexes[i].oldState == TreeState.burning && wateredIndexes[i].newState == TreeState.wet)
            {
                r[1]++;
            }
        }
        return r;
    }

    /// <summary>
    /// Returns the first cell in breadth-first grid order whose state equals treeState, so
    /// closeness is counted in grid steps, not straight-line distance. The returned object is the
    /// grid entry itself, since TreeData is a class.
    /// </summary>
    public TreeData GetLocationOfClosestTreeBFS(Vector3 impactLocation, TreeState treeState, float limit = float.MaxValue)
    {
        //centre pos x z
        int ci = Mathf.Clamp(Mathf.RoundToInt((impactLocation.x + halfSize) / distanceBetweenTrees), 0, treeCountX - 1);
        int cj = Mathf.Clamp(Mathf.RoundToInt((impactLocation.z + halfSize) / distanceBetweenTrees), 0, treeCountY - 1);

        Queue<(int ci, int cj)> queue = new Queue<(int ci, int cj)>();
        queue.Enqueue((ci, cj));
        HashSet<(int ci, int cj)> queued = new HashSet<(int ci, int cj)> { (ci, cj) };

        (int ci, int cj)[] directions = { (0, 1), (0, -1), (1, 0), (-1, 0) };

        // This is a breadth-first search outward from the centre cell that queues each cell once.
        // If no tree matches and no limit is hit, the queue empties and Dequeue throws.
        while (true)
        {
            (int ci, int cj) item = queue.Dequeue();

            if (forestArray[item.ci, item.cj].state == treeState)
            {
                return forestArray[item.ci, item.cj];
            }

            // Checked after the state test, so a matching cell past limit is still returned if it
            // is reached first; otherwise the result is a new notExisting TreeData that is not in
            // the grid.
            if (Vector3.Distance(forestArray[item.ci, item.cj].localPosition, impactLocation) > limit)
            {
                return new TreeData(TreeState.notExisting);
            }

            //enqueue all direct neighbours
            for (int i = 0; i < directions.Length; i++)
            {
                int ii = item.ci + directions[i].ci;
                int jj = item.cj + directions[i].cj;

                if (ii >= 0 && ii < treeCountX && jj >= 0 && jj < treeCountY)
                {
                    if (queued.Add((ii, jj)))
                    {
                        queue.Enqueue((ii, jj));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Collects every existing tree in the (2*layers+1) square around the cell under
    /// impactLocation, in row order rather than by distance; layers 2 gives up to 25 trees.
    /// </summary>
    public List<TreeData> GetLocationsOfClosestTrees(int layers, Vector3 impactLocation)
    {
        int i = Mathf.Clamp(Mathf.RoundToInt((impactLocation.x + halfSize) / distanceBetweenTrees), 0, treeCountX - 1);
        int j = Mathf.Clamp(Mathf.RoundToInt((impactLocation.z + halfSize) / distanceBetweenTrees), 0, treeCountY - 1);

        List<TreeData> locationsOfTrees = new List<TreeData>();

        for (int m = -layers; m < layers + 1; m++)
        {
            for (int l = -layers; l < layers + 1; l++)
            {
                int ii = i + l;
                int jj = j + m;

                if (ii >= 0 && ii < treeCountX && jj >= 0 && jj < treeCountY)
                {
                    TreeData td = forestArray[ii, jj];
                    if (td.state == TreeState.existing)
                    {
                        locationsOfTrees.Add(td);
                    }
                }
            }
        }

        return locationsOfTrees;
    }

    /// <summary>
    /// Scans the same square as GetLocationsOfClosestTrees but keeps the burning tree with the
    /// smallest straight-line distance, and the first one found wins a tie. With no burning tree it
    /// returns a new notExisting TreeData that is not in the grid.
    /// </summary>
    public TreeData GetLocationOfClosestBurningTree(int layers, Vector3 impactLocation)
    {
        int i = Mathf.Clamp(Mathf.RoundToInt((impactLocation.x + halfSize) / distanceBetweenTrees), 0, treeCountX - 1);
        int j = Mathf.Clamp(Mathf.RoundToInt((impactLocation.z + halfSize) / distanceBetweenTrees), 0, treeCountY - 1);

        TreeData locationOfTree = new TreeData(TreeState.notExisting);
        float distance = float.MaxValue;

        for (int m = -layers; m < layers + 1; m++)
        {
            for (int l = -layers; l < layers + 1; l++)
            {
                int ii = i + l;
                int jj = j + m;

                if (ii >= 0 && ii < treeCountX && jj >= 0 && jj < treeCountY)
                {
                    TreeData td = forestArray[ii, jj];
                    if (td.state == TreeState.burning)
                    {
                        if (Vector3.Distance(impactLocation, td.localPosition) < distance)
                        {
                            distance = Vector3.Distance(impactLocation, td.localPosition);
                            locationOfTree = td;
                        }
                    }
                }
            }
        }

        return locationOfTree;
    }

    /// <summary>
    /// Changes the grid as well as reporting: each existing or burning cell in the square within
    /// layers*3 of impactLocation becomes wet, and its old state is recorded. Distance is the full
    /// 3D distance to localPosition, so the height of impactLocation counts too. Dead, wet and
    /// empty cells are left out.
    /// </summary>
    public List<TreeIndexes> WaterNNeighbourIndexes(int layers, int i, int j, Vector3 impactLocation)
    {
        List<TreeIndexes> tis = new List<TreeIndexes>();

        for (int jj = -layers; jj < layers + 1; jj++)
        {
            for (int ii = -layers; ii < layers + 1; ii++)
            {
                int iii = i + ii;
                int jjj = j + jj;

                if (iii >= 0 && iii < treeCountX && jjj >= 0 && jjj < treeCountY)
                {
                    TreeData td = forestArray[iii, jjj];
                    TreeState state = td.state;

                    switch (state)
                    {
                        case TreeState.existing:
                            Vector3 localPosition = td.localPosition;
                            float distance = Vector3.Distance(impactLocation, localPosition);

                            float dist = layers * distanceBetweenTrees;

                            if (distance <= dist)
                            {
                                tis.Add(new TreeIndexes(iii, jjj, state, TreeState.wet));
                                forestArray[iii, jjj].state = TreeState.wet;
                            }
                            break;
                        case TreeState.burning:
                            Vector3 localPosition2 = td.localPosition;
                            float distance2 = Vector3.Distance(impactLocation, localPosition2);

                            float dist2 = layers * distanceBetweenTrees;

                            if (distance2 <= dist2)
                            {
                                tis.Add(new TreeIndexes(iii, jjj, state, TreeState.wet));
                                forestArray[iii, jjj].state = TreeState.wet;
                            }
                            break;
                    }
                }
            }
        }
        return tis;
    }

    /// <summary>
    /// Destroys every queued effect at once and starts a new empty queue.
    /// </summary>
    private void DestroyAllFiresAndSmoke()
    {
        while (allFireAndSmoke.Count > 0)
        {
            DestroyImmediate(allFireAndSmoke.Dequeue());
        }
        allFireAndSmoke.Clear();
        allFireAndSmoke = new Queue<GameObject>();
    }

    private void DestroyAllFires()
    {
        if (allFires.Count > 0)
        {
            for (int i = 0; i < allFires.Count; i++)
            {
                DestroyImmediate(allFires[i]);
            }
        }
        allFires.Clear();
        allFires = new List<GameObject>();


    }

    /// <summary>
    /// One spreading step. Every still-burning tree in burningIndexes may light its neighbours, and
    /// new ignitions go to the end of currentlyBurning, which becomes the next burningIndexes, so
    /// the list stays ordered from oldest to newest. A tree is set burning as soon as it is picked,
    /// so a later source in the same step cannot pick it again.
    /// </summary>
    IEnumerator BurnNext()
    {
        burnCoroutineRunning = true;

        List<TreeIndexes> currentlyBurning = new List<TreeIndexes>();
        currentlyBurning.AddRange(burningIndexes);

        for (int i = 0; i < burningIndexes.Count; i++)
        {
            // Wetted and burnt-down trees stay in the list but no longer spread the fire.
            if (forestArray[burningIndexes[i].i, burningIndexes[i].j].state != TreeState.burning)
            {
                continue;
            }
            List<TreeIndexes> tis = BurnNNeighbourIndexes(2, burningIndexes[i].i, burningIndexes[i].j, false);

            for (int j = 0; j < tis.Count; j++)
            {
                forestArray[tis[j].i, tis[j].j].state = TreeState.burning;
            }

            currentlyBurning.AddRange(tis);
        }

        // Records only this step's new ignitions: the list length minus the carried-over entries.
        burningCountHistory.Add(currentlyBurning.Count - burningIndexes.Count);
        // The list keeps only the last 10 steps, the start's patch counting as the first. Trees
        // that ignited 10 steps ago are at the front of the list, so dropping that many entries
        // retires the oldest ones; those still burning have burnt down.
        if (burningCountHistory.Count > 10)
        {
            for (int i = 0; i < burningCountHistory[0]; i++)
            {
                if (forestArray[currentlyBurning[i].i, currentlyBurning[i].j].state == TreeState.burning)
                {
                    forestArray[currentlyBurning[i].i, currentlyBurning[i].j].state = TreeState.dead;
                }
            }
            // Removing from the front keeps the list and the history aligned, since both now start
            // at the next-oldest step.
            currentlyBurning.RemoveRange(0, burningCountHistory[0]);
            burningCountHistory.RemoveAt(0);
        }

        //visual fire effect
        if (!performanceMode)
        {
            DestroyAllFires();

            for (int i = 0; i < currentlyBurning.Count; i++)
            {
                // The stride is a tenth of the list, at least 1; 250 burning trees give a stride
                // of 25 and ten effects, while 5 trees give a stride of 1 and five effects.
                if (i % Mathf.Max(1, (int)(currentlyBurning.Count * 0.1f)) == 0) //10 fire prefab instances
                {
                    GameObject smE = Instantiate(smokeEffect, forestArray[currentlyBurning[i].i, currentlyBurning[i].j].position, Quaternion.identity, fireSmokeContainer.transform);
                    allFireAndSmoke.Enqueue(smE);
                    smE.GetComponent<Disappear>().TriggerDisappear(10);
                }
            }
        }
        //colour tree

        m_Particles = new ParticleSystem.Particle[system.main.maxParticles];
        numParticlesAlive = system.GetParticles(m_Particles);

        //set colour closer to red
        for (int i = 0; i < currentlyBurning.Count; i++)
        {
            if (forestArray[currentlyBurning[i].i, currentlyBurning[i].j].state != TreeState.wet)
            {
                int particleIndex = forestArray[currentlyBurning[i].i, currentlyBurning[i].j].particleIndex;
                // Colour follows position in the list: p runs from 0 to just under 1, and green
                // starts only past the middle. With 100 entries, i = 0 is black, 50 is (0.5, 0, 0)
                // and 90 is (0.9, 0.4, 0), so the newest trees look orange and the oldest dark.
                float p = Remap(i, 0, currentlyBurning.Count, 0, 1);
                float pp = Mathf.Clamp01(p - 0.5f);
                m_Particles[particleIndex].color = new Color(p, pp, 0f, 1f);
            }
        }

        system.SetParticles(m_Particles, numParticlesAlive);

        //burn previous burnt down area
        for (int i = 0; i < burningIndexes.Count; i++)
        {
            //colour closer to black
            if (forestArray[burningIndexes[i].i, burningIndexes[i].j].state != TreeState.wet)
            {
                // Only p decides here, since pp is below 0.2 whenever p is; the first fifth of the
                // previous list turns dead, for example entries 0 to 9 of 50.
                float p = Remap(i, 0, burningIndexes.Count, 0, 1);
                float pp = Mathf.Clamp01(p - 0.5f);
                if (p < 0.2f && pp < 0.2f)
                {
                    forestArray[burningIndexes[i].i, burningIndexes[i].j].state = TreeState.dead;
                }
            }
        }

        burningIndexes = currentlyBurning;

        //overall fire finished
        if (burningCountHistory.Sum() == 0)
        {
            burning = false;
        }



        // One step a second of game time, so when training speeds up time, the fire speeds up with
        // it.
        yield return new WaitForSeconds(1f);

        burnCoroutineRunning = false;
    }

    /// <summary>
    /// Collects the first limit existing trees met breadth-first from (i, j), including the start
    /// cell if it holds a tree. It does not change their state; the caller does. The queued set
    /// keeps any cell from being visited twice.
    /// </summary>
    List<TreeIndexes> BurnNNeighbourIndexesBFS(int i, int j, int limit)
    {
        List<TreeIndexes> burnBatch = new List<TreeIndexes>();

        Queue<(int ci, int cj)> queue = new Queue<(int ci, int cj)>();
        queue.Enqueue((i, j));
        HashSet<(int ci, int cj)> queued = new HashSet<(int ci, int cj)> { (i, j) };

        (int ci, int cj)[] directions = { (0, 1), (0, -1), (1, 0), (-1, 0) };

        while (true)
        {
            (int ci, int cj) item = queue.Dequeue();

            if (forestArray[item.ci, item.cj].state == TreeState.existing)
            {
                burnBatch.Add(new TreeIndexes(item.ci, item.cj));
            }

            if (burnBatch.Count == limit)
            {
                return burnBatch;
            }

            //enqueue all direct neighbours
            for (int x = 0; x < directions.Length; x++)
            {
                int ii = item.ci + directions[x].ci;
                int jj = item.cj + directions[x].cj;

                if (ii >= 0 && ii < treeCountX && jj >= 0 && jj < treeCountY)
                {
                    if (queued.Add((ii, jj)))
                    {
                        queue.Enqueue((ii, jj));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Lists the existing trees in the (2*layers+1) square around (i, j) that catch fire from it,
    /// with wind and height taken from the source tree. With init, every existing tree in the
    /// square is listed. Otherwise a tree must be within 10 units in 3D, and then it ignites with a
    /// chance of 0.2 for each condition it meets: within 45 degrees of the wind direction, higher
    /// than the source, temperature above 0.5, humidity below 0.5, and overcast exactly 0.
    /// </summary>
    List<TreeIndexes> BurnNNeighbourIndexes(int layers, int i, int j, bool init)
    {

        List<TreeIndexes> tis = new List<TreeIndexes>();

        Vector3 lp = forestArray[i, j].localPosition;
        Vector3 wind = EDM.wind.GetWindAtLocation(lp);
        float height = forestArray[i, j].height;

        for (int jj = -layers; jj < layers + 1; jj++)
        {
            for (int ii = -layers; ii < layers + 1; ii++)
            {

                int iii = i + ii;
                int jjj = j + jj;

                if (iii >= 0 && iii < treeCountX && jjj >= 0 && jjj < treeCountY)
                {
                    bool addTree = false;
                    TreeData td = forestArray[iii, jjj];

                    if (td.state == TreeState.existing)
                    {

                        if (init)
                        {
                            addTree = true;
                        }
                        else
                        {

                            Vector3 otherLocalPosition = td.localPosition;
                            // Distance includes height, so a steep slope can put even an adjacent
                            // cell out of reach.
                            if (Vector3.Distance(lp, otherLocalPosition) <= 10f)
                            {
                                float probability = 0.0f;


                                float angle = Vector3.Angle(otherLocalPosition - lp, wind);

                                if (angle < 45) probability += 0.2f;
                                if (height < forestArray[iii, jjj].height) probability += 0.2f;
                                if (EDM.temperature.GetDataAtLocation(otherLocalPosition) > 0.5f) probability += 0.2f;
                                if (EDM.humidity.GetDataAtLocation(otherLocalPosition) < 0.5f) probability += 0.2f;
                                if (EDM.overcast.GetDataAtLocation(otherLocalPosition) == 0f) probability += 0.2f;

                                // For example, a tree downwind and uphill in hot weather scores
                                // 0.6; meeting all five conditions gives 1.0, which always
                                // ignites, since Random.Range(0f, 1f) never exceeds 1.
                                if (Random.Range(0f, 1f) <= probability)
                                {
                                    addTree = true;
                                }
                            }
                        }

                        if (addTree)
                        {
                            tis.Add(new TreeIndexes(iii, jjj));
                        }
                    }
                }
            }
        }

        return tis;
    }




    #region debug

    void CastRayN(int i, int j, Color color, float duration)
    {
        // Draws a 100-unit vertical debug line above the tree's world position for duration
        // seconds.
        Debug.DrawRay(forestArray[i, j].position, Vector3.up * 100, color, duration);
    }

    #endregion

    //Math Utility Functions
    public float Remap(float value, float from1, float to1, float from2, float to2)
    {
        // Linear map with no clamping; Remap(0.3, 0, 1, 1, 0) gives 0.7, and values outside the
        // first range land outside the second.
        return (value - from1) / (to1 - from1) * (to2 - from2) + from2;
    }



    /// <summary>
    /// Fills every cell with one raycast from 200 units up (plus the grandparent offset) and 195
    /// units down, at the grid point jittered by up to 1.5 units on x and z. Cells without a
    /// qualifying hit stay notExisting. A tree is placed only where the hit height is from 10 to
    /// 100 and the hit is more than 100 units from the city on x and z, with a chance that peaks at
    /// height 55.
    /// </summary>
    public void CreateForest()
    {
        int particleIndex = 0;

        for (int i = 0; i < treeCountX; i++)
        {
            for (int j = 0; j < treeCountY; j++)
            {
                forestArray[i, j] = new TreeData(TreeState.notExisting);

                float x = i * distanceBetweenTrees - halfSize + Random.Range(-(distanceBetweenTrees / 2.0f), distanceBetweenTrees / 2.0f);
                float z = j * distanceBetweenTrees - halfSize + Random.Range(-(distanceBetweenTrees / 2.0f), distanceBetweenTrees / 2.0f);

                RaycastHit hit;
                if (Physics.Raycast(new Vector3(x, 200f, z) + parentInWorld, Vector3.down, out hit, 195f)
                    && hit.transform.gameObject.layer == 8)
                {
                    Vector3 cl = CG.currentCityLocation;
                    cl.y = 0;
                    Vector3 hp = hit.point;
                    hp.y = 0;
                    // The chance is 1 minus |55 - y| / 50: at y = 55 a tree is almost always
                    // placed, at y = 30 half the time, and at y = 10 or 100 one time in ten.
                    if (hit.point.y >= 10f && hit.point.y <= 100f && Vector3.Distance(cl, hp) > 100 && Random.Range(0.0f, 1.0f) > (Mathf.Abs(55f - hit.point.y)) / 100f * 2f)
                    {
                        forestArray[i, j].state = TreeState.existing;
                        forestArray[i, j].position = hit.point;
                        forestArray[i, j].localPosition = hit.point - parentInWorld;
                        forestArray[i, j].height = hit.point.y;
                        // Counts only placed trees, so particle k belongs to the k-th tree in
                        // i-then-j order, and DoEmit emits in that same order.
                        forestArray[i, j].particleIndex = particleIndex;
                        forestArray[i, j].indexes.i = i;
                        forestArray[i, j].indexes.j = j;
                        particleIndex++;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Creates a new child object with a mesh-mode particle system sized for one particle per cell.
    /// Emission and shape are turned off so that only DoEmit creates particles, and zero speed with
    /// a 100000-second lifetime keeps them in place. ResetForest destroys this object before the
    /// next build.
    /// </summary>
    public void DisplayForest()
    {
        GameObject particleSystemObject = new GameObject("Particle System");


        particleSystemObject.transform.parent = transform;
        system = particleSystemObject.AddComponent<ParticleSystem>();
        ParticleSystemRenderer psr = particleSystemObject.GetComponent<ParticleSystemRenderer>();
        psr.renderMode = ParticleSystemRenderMode.Mesh;
        psr.SetMeshes(new Mesh[] { mesh });
        psr.material = mat;
        psr.enableGPUInstancing = false;


        ParticleSystem.MainModule m_Main = system.main;
        m_Main.startColor = new Color(0.0f, 0.5f, 0f, 0.5f);
        m_Main.startLifetime = 100000f;
        m_Main.startSpeed = 0f;
        m_Main.maxParticles = treeCountX * treeCountY;

        ParticleSystem.EmissionModule m_Emission = system.emission;
        m_Emission.enabled = false;

        ParticleSystem.ShapeModule m_Shape = system.shape;
        m_Shape.enabled = false;

        DoEmit();
    }

    void DoEmit()
    {
        ParticleSystem.EmitParams emitOverride = new ParticleSystem.EmitParams();

        for (int i = 0; i < treeCountX; i++)
        {
            for (int j = 0; j < treeCountY; j++)
            {
                if (forestArray[i, j].state == TreeState.existing)
                {
                    // Each particle floats 20 units above its tree's hit point.
                    emitOverride.position = forestArray[i, j].position + Vector3.up * 20;
                    system.Emit(emitOverride, 1);
                }
            }
        }
    }
}

/// <summary>
/// Grid coordinates of a tree. The two states are set only by watering, to record each change, and
/// default to existing.
/// </summary>
public struct TreeIndexes
{
    public int i;
    public int j;

    public TreeState oldState;
    public TreeState newState;

    public TreeIndexes(int i, int j, TreeState oldState = TreeState.existing, TreeState newState = TreeState.existing) {
        this.i = i;
        this.j = j;
        this.oldState = oldState;
        this.newState = newState;
    }
}

/// <summary>
/// A class, so forestArray holds references, and the entries the query methods return are the
/// grid's own objects.
/// </summary>
public class TreeData
{
    public Vector3 position;
    public Vector3 localPosition;
    public float height;
    public TreeState state;

    public int particleIndex;

    public TreeIndexes indexes;

    /// <summary>
    /// Zero position and height; indexes stays (0, 0) and particleIndex stays 0.
    /// </summary>
    public TreeData(TreeState state)
    {
        this.state = state;
        position = Vector3.zero;
        localPosition = Vector3.zero;
        height = position.y;
    }

    /// <summary>
    /// Leaves localPosition at zero.
    /// </summary>
    public TreeData(Vector3 position, TreeState state)
    {
        this.position = position;
        this.height = position.y;
        this.state = state;
    }
}
