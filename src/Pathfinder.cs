using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Priority carrier for MinHeap. index is the node's current slot in heapArray, kept in step by
/// insertKey and Swap, so changeValueOnAKey(T, ...) can find the node without a search.
/// </summary>
public class HeapNode
{
    private double value;
    public int index;

    public HeapNode(double value)
    {
        this.value = value;
    }

    public double getValue()
    {
        return value;
    }

    public void setValue(double value)
    {
        this.value = value;
    }
}


/// <summary>
/// Array-backed binary min-heap with fixed capacity. The children of slot k are 2k+1 and 2k+2.
/// insertKey returns false when the heap is full.
/// </summary>
internal class MinHeap<T> where T : HeapNode
{
   public T[] heapArray {get; set;}
   public int capacity {get; set;}
   public int current_heap_size {get; set;}
 
     public MinHeap(int n)
     {
         this.capacity = n;
         heapArray = new T[capacity];
         current_heap_size = 0;
     }
     
     /// <summary>
     /// The index fields are exchanged along with the entries, so each node's index keeps matching
     /// the slot it ends up in.
     /// </summary>
     public static void Swap(ref T lhs, ref T rhs)
     {
         // Variable pour stocker temporairement les valeurs de lhs
         int index =  lhs.index;
         // Inversion des index entre lhs, et rhs, pour permettre qu'ils soient à jours
         lhs.index = rhs.index;
         rhs.index = index;

         // effectue l'échangere entre lhs et rhs
         T temp = lhs;
         lhs = rhs;
         rhs = temp;
     }
 
     public int Parent(int key)
     {
         // Example: slots 3 and 4 both have parent 1, and slot 0 is the root.
         return (key - 1) / 2;
     }
 
     public int Left(int key)
     {
         return (2 * key + 1);
     }
 
     public int Right(int key)
     {
         return (2 * key + 2);
     }
 
     // Ajouter une clé au heap
     public bool insertKey(T key)
     {
         // Check
         if (current_heap_size == capacity)
         {
             // Il y a un overflow
             return false;
         }
 
         // Commence par insérer la clé au bout de l'arbre
         int index = current_heap_size;
         heapArray[index] = key;
         key.index = index;
         current_heap_size++;
 
         // Tant que que la clé est plus petite que sa clé parente
         // on l'échange avec le parent de l'arbre. Ca ressemble à un tri.
         while (index != 0 && heapArray[index].getValue() < heapArray[Parent(index)].getValue())
         {
             Swap(ref heapArray[index], ref heapArray[Parent(index)]);
             index = Parent(index);
         }
 
         return true;
     }
 
     // Changer la valeur attribuée à une clé
     public void decreaseKey(int key, double new_val)
     {
         heapArray[key].setValue(new_val);
         while (key != 0 && heapArray[key].getValue() < heapArray[Parent(key)].getValue())
         {
             Swap(ref heapArray[key], ref heapArray[Parent(key)]);
             key = Parent(key);
         }
     }

     public T getMin()
     {
         return heapArray[0];
     }

     /// <summary>
     /// Returns default(T), which is null for reference types, on an empty heap. Otherwise the last
     /// entry moves to the root and sifts down.
     /// </summary>
     public T extractMin()
     {
         // Check s'il y a au + d'un element
         if (current_heap_size <= 0)
         {
             return default(T);
         }
         else if (current_heap_size == 1)
         {
             current_heap_size--;
             return heapArray[0];
         }
 
         // L'element le plus petit de toute la structure
         // est au sommet
         T root = heapArray[0];
 
         // Remplacer par le dernier en bas,
         // puis on trie.
         heapArray[0] = heapArray[current_heap_size - 1];
         heapArray[0].index = 0;
         current_heap_size--;
         MinHeapify(0);
 
         return root;
     }

     public bool isEmpty()
     {
         return current_heap_size <= 0 ? true : false;
     }
 
     // supprimer une clé d'index spécifié, dans l'arbre
     public void deleteKey(int key)
     {
         this.decreaseKey(key, Int32.MinValue);
         this.extractMin();
     }
 
     // Reconstruction de l'arbre
     // Le min de l'arbre est toujours en Feuille...vu qu'on la changer de place précédemment
     public void MinHeapify(int key)
     {
         int left = Left(key);
         int right = Right(key);
         int smallest = key;
         
         // On vérifie les valeurs du parent et de ses fils.
         if (left < current_heap_size && heapArray[left].getValue() < heapArray[smallest].getValue())
         {
            smallest = left;
         }
 
         if (right < current_heap_size && heapArray[right].getValue() < heapArray[smallest].getValue())
         {
             smallest = right;
         }

         //  S'il y a quelque chose à changer, on racalcule toutes les valeurs de l'arbre à partir de l'element changé
         if (smallest != key)
         {
             Swap(ref heapArray[key], ref heapArray[smallest]);
             MinHeapify(smallest);
         }
     }

     public void increaseKey(int key, double new_val)
     {

        heapArray[key].setValue(new_val);
        MinHeapify(key);
     }

     // Augmenter ou diminuer la priorité d'un élément
     // Cette opération réordonne le tas 
     // Elle risque d'être lente...s'il faut agmenter la priorité de tous les elements du tas
     public void changeValueOnAKey(int key, double new_val)
     {
        // An equal value changes nothing. A larger value sifts the entry down, a smaller one sifts
        // it up.
        if (heapArray[key].getValue() == new_val)
        {
            return;
        }
        else if (heapArray[key].getValue() < new_val)
        {
            increaseKey(key, new_val);
        }
        else
        {
            decreaseKey(key, new_val);
        }
     }

     // Augmenter ou diminuer la priorité d'un élément
     // Cette opération réordonne le tas 
     // Elle risque d'être lente...s'il faut agmenter la priorité de tous les elements du tas
     public void changeValueOnAKey(T key, double new_val)
     {
        if (key.getValue() == new_val)
        {
            return;
        }
        else if (key.getValue() < new_val)
        {
            increaseKey(key.index, new_val);
        }
        else
        {
            decreaseKey(key.index, new_val);
        }
     }

    /// <summary>
    /// Linear scan by reference over live slots only, so each call is O(n).
    /// </summary>
    public bool Contains(T value)
    {
        bool found = false;

        for (int i=0; i<current_heap_size; i++)
        {
            if (heapArray[i] == value)
            {
                found = true;
                break;
            }
        }


        return found;
    }
}

/// <summary>
/// cout is the cost from the start, hCost the estimate to the target, and heuristique their sum,
/// used as the heap priority. malus is charged on each step out of this node. previousNode links
/// back towards the start.
/// </summary>
public class ModelNode : HeapNode 
{
    public ModelGridObject modelGridObject;
    public int X;
    public int Y;
    public ModelNode previousNode;
    public double cout;
    public double hCost;
    public double heuristique;
    public double malus;

    public ModelNode() : base(0) {

    }

    public void setModelNode(ModelGridObject modelGridObject, int X, int Y, double cout, double heuristique, double malus, ModelNode previousNode)
    {
        this.modelGridObject = modelGridObject;
        this.X = X;
        this.Y = Y;
        this.cout = cout;
        this.heuristique = heuristique;
        this.malus = malus;
        this.previousNode = previousNode;
    }

    public ModelNode(int X, int Y) : base(0)
    {
        this.X = X;
        this.Y = Y;
    }

    public void setModelNode(int X, int Y)
    {
        this.X = X;
        this.Y = Y;
    }
}

public class Point2D 
{
    public int x;
    public int y;

    public Point2D(int x, int y)
    {
        this.x = x;
        this.y = y;
    }
}

public class Obstacle : Point2D
{
    private bool targettable;
    public Obstacle(int x, int y, bool targettable = false) : base(x, y) {
        this.targettable = targettable;
    }

    public bool isTargettable()
    {
        return this.targettable;
    }
}


public class Pathfinder
{
    // Methode pour construire le graph de tous les noeuds de la grille en fonction de ce qu'on a besoin
    private static void constructGraphNodeAndQueue(ModelEntity mover, List<Obstacle> obstacles, ModelMapRuntime map, ModelBattle battle, int startX, int startY, Dictionary<ModelGridObject, ModelNode> graphNodes)
    {
        // Verif best case, si le personnage peut se retrouver à cette case selon son pm, si pas on ignore toute la ligne (on est forcément out mobility)
        int maxX = Math.Min(map.getMaxX(), mover.getX() + mover.getSpellLauncherCharacteristics().getCurrentPM());
        int maxY = Math.Min(map.getMaxY(), mover.getY() + mover.getSpellLauncherCharacteristics().getCurrentPM());
        int minX = Math.Max(map.getMinX(), mover.getX() - mover.getSpellLauncherCharacteristics().getCurrentPM());
        int minY = Math.Max(map.getMinY(), mover.getY() - mover.getSpellLauncherCharacteristics().getCurrentPM());

        for (int y = maxY; y >= minY; y--)
        {
            for (int x = maxX; x >= minX; x--)
            {
                // On vérifie si la case est bien dans la zone de déplacement, sinon on peut l'ignorer carrément.
                if (isInPossibleMovementZone(mover, x, y))
                {
                    ModelGridObject cell = map.getMapData(x, y);
                    if (cell != null)
                    {
                        ModelNode node = new ModelNode();
                        double malus = getNodeMalus(x, y, map, battle, mover, obstacles);
                        // Nodes start unreached, at double.MaxValue, except the chosen start cell
                        // below.
                        node.setModelNode(cell, x, y, double.MaxValue, double.MaxValue, malus, null);

                        // On update le starting point qu'on a choisi, ça permet de savoir où on est situé par rapport à la cible si le startFrom n'est pas le point de départ
                        if (startX == x && startY == y)
                        {
                            node.cout = 0;
                            node.heuristique = 0;
                        }
                        // Each cell object must belong to one coordinate only, because
                        // Dictionary.Add throws on a repeated key.
                        graphNodes.Add(cell, node);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Manhattan distance from the mover's current cell, not from startX/startY.
    /// </summary>
    private static bool isInPossibleMovementZone (ModelEntity mover, int x, int y)
    {
        int moveX = Math.Abs(mover.getX() - x);
        int moveY = Math.Abs(mover.getY() - y);

        return moveX + moveY <= mover.getSpellLauncherCharacteristics().getCurrentPM();
    }

    /// <summary>
    /// The malus is the PM the mover would lose to tackles when stepping from (x,y) to its first
    /// open neighbour. The two-node path is passed in forward order. The malus is 0 when no
    /// neighbour is open or no tackle applies.
    /// </summary>
    private static double getNodeMalus(int x, int y, ModelMapRuntime map, ModelBattle battle, ModelEntity mover, List<Obstacle> obstacles)
    {
        double malus = 0;

        // VERIF PROCESS VIA TACLE UNIQUEMENT POUR L'IA, pour le joueur le coup repassera normalement au tour d'apres on doit pouvoir refaire un calcul d'accessibilités...
        if (isInPossibleMovementZone(mover, x, y))
        {
            Point2D neighborCoodinates = getNeighborCoordinates(map, x, y, obstacles);
            if (neighborCoodinates != null) // la ou vraiment tacle pour l'ai...
            {
                List<ModelNode> tempNodes = new List<ModelNode>();
                tempNodes.Add(new ModelNode(x, y));
                tempNodes.Add(new ModelNode(neighborCoodinates.x, neighborCoodinates.y));
                // Test if tacle is possible at the node, if it is, add a malus to the weight of the node !
                TacleManager.TacleResult tresult = TacleManager.processTacleForPath(mover, battle, tempNodes, false);

                if (tresult != null)
                {
                    malus = tresult.lostPM;
                }

                tempNodes.Clear();
            }
        }

        return malus;
    }


    // Methode pour obtenir une zone de recherche de tous les voisins
    private static Point2D getNeighborCoordinates(ModelMapRuntime map, int x, int y, List<Obstacle> obstacles)
    {
        Point2D neighbor = null;

        if (checkPositionAccessibility(map, x - 1, y, obstacles))
        {
            neighbor = new Point2D(x - 1, y);
        }
        else if (checkPositionAccessibility(map, x + 1, y, obstacles))
        {
            neighbor = new Point2D(x + 1, y);
        }
        else if (checkPositionAccessibility(map, x, y - 1, obstacles))
        {
            neighbor = new Point2D(x, y - 1);
        }
        else if (checkPositionAccessibility(map, x, y + 1, obstacles))
        {
            neighbor = new Point2D(x, y + 1);
        }

        return neighbor;
    }

    private static bool checkPositionAccessibility(ModelMapRuntime map, int x, int y, List<Obstacle> obstacles)
    {
        bool accessible = false;
        ModelGridObject neighborCell = map.getMapData(x, y);

        // Test si la position est accessible, on peut se deplacer pointGenNoMalus et c'est pas un obstacle
        if (neighborCell != null)
        {
            // isaccessible == 0 marks a walkable cell.
            if (neighborCell.isaccessible == 0 && canWalk(x, y, obstacles))
            {
                accessible = true;
            }
        }

        return accessible;
    }

    // Methode pour test si la case peut être la case suivante du chemin, de manière simple sans se soucier des malus et sans tester si un obstacle existe dessus...
    public static List<Point2D> getNeighborCellsWithoutMapConstraints(int x, int y)
    {
        List<Point2D> tempPoss = new List<Point2D>();

        tempPoss.Add(new Point2D(x - 1, y));
        tempPoss.Add(new Point2D(x + 1, y));
        tempPoss.Add(new Point2D(x, y - 1));
        tempPoss.Add(new Point2D(x, y + 1));

        return tempPoss;
    }

    // Methode pour test si la case peut être la case suivante du chemin, de manière simple sans se soucier des malus et sans tester si un obstacle existe dessus...
    public static List<Point2D> getNeighborCells(ModelMapRuntime map, int x, int y)
    {
        List<Point2D> tempPoss = new List<Point2D>();
        
        if (checkPositionAccessibility(map, x - 1, y, null))
        {
            tempPoss.Add(new Point2D(x - 1, y));
        }

        if (checkPositionAccessibility(map, x + 1, y, null))
        {
            tempPoss.Add(new Point2D(x + 1, y));
        }
        
        if (checkPositionAccessibility(map, x, y - 1, null))
        {
            tempPoss.Add(new Point2D(x, y - 1));
        }
        
        if (checkPositionAccessibility(map, x, y + 1, null))
        {
            tempPoss.Add(new Point2D(x, y + 1));
        }
        
        return tempPoss;
    }

    // Methode pour tester si la position est dans une liste de Points
    public static bool isPositionInList(Point2D position, List<Point2D> points)
    {
        foreach (Point2D p in points)
        {
            if (position.x == p.x && position.y == p.y)
            {
                return true;
            }
        }

        return false;
    }

    // Methode pour obtenir une zone de recherche de tous les voisins
    private static List<ModelNode> getNeighbors(ModelMapRuntime map, Dictionary<ModelGridObject, ModelNode> graphNodes, ModelNode node, List<Obstacle> obstacles)
    {
        List<ModelNode> neighbors = new List<ModelNode>();

        for (int neighborX = node.X - 1; neighborX <= node.X + 1; neighborX++)
        {
            for (int neighborY = node.Y - 1; neighborY <= node.Y + 1; neighborY++)
            {
                // The XOR keeps cells where exactly one coordinate differs. That gives the four
                // orthogonal neighbours and excludes diagonals and the node itself.
                if ((node.X == neighborX ^ node.Y == neighborY) && (neighborX >= map.getMinX() && neighborY >= map.getMinY() && neighborX <= map.getMaxX() && neighborY <= map.getMaxY()))
                {
                    ModelGridObject neighborCell = map.getMapData(neighborX, neighborY);
                    if (neighborCell != null)
                    {
                        // ici, test supplémentaire inutile j'en suis à 99% sûr je calcul déjà la zone disponible en amont, mais si c'est pour le joueur le calcul doit être différent,
                        // car on prend en compte les tacles donc la personne peut se deplacer plus loin que sa zone de mouvement déjà précalculée
                        if (graphNodes.ContainsKey(neighborCell) && neighborCell.isaccessible == 0 && canWalk(neighborX, neighborY, obstacles))
                        {
                            neighbors.Add(graphNodes[neighborCell]);
                            continue;
                        }
                    }
                }

            }
        }

        return neighbors;
    }

    // methode pour tester si un obstacle existe à la position x y
    public static bool canWalk(int x, int y, List<Obstacle> obstacles)
    {
        // A null list means there are no obstacles.
        bool walkable = true;
        if (obstacles != null)
        {
            foreach (Obstacle obst in obstacles)
            {
                if (obst.x == x && obst.y == y)
                {
                    walkable = false;
                    break;
                }
            }
        }

        return walkable;
    }

    // Methode de base pour obtenir une liste de noeuds 
    public static List<ModelNode> findShortestPath(ModelEntity mover, ModelMapRuntime map, ModelBattle battle, int startX, int startY, int endX, int endY, List<Obstacle> obstacles)
    {
        ModelNode currentNode = null;
        List<ModelNode> path = new List<ModelNode>();
        Dictionary<ModelGridObject, ModelNode> graphNodes = aStar3(mover, map, battle, startX, startY, endX, endY, obstacles);
        foreach (ModelNode currentNodeCandidate in graphNodes.Values)
        {
            if (currentNodeCandidate.X == endX && currentNodeCandidate.Y == endY)
            {
                currentNode = currentNodeCandidate;
                path.Add(currentNodeCandidate);
            }
        }

        if (currentNode != null)
        {
            ModelNode parentNode = currentNode.previousNode;

            while (parentNode != null)
            {
                ModelNode currentParentNode = parentNode;
                path.Add(currentParentNode);
                parentNode = currentParentNode.previousNode;
            }
        }

        return path;
    }

    // Methode d'evaluation de la distance entre deux noeuds sur la grille (pour limiter les cases, je color que les mouvements horizontaux et verticaux)
    private static double getDistance(ModelNode pos1, ModelNode pos2)
    {
        double dstX = Mathf.Abs(pos1.X - pos2.X);
        double dstY = Mathf.Abs(pos1.Y - pos2.Y);

        if (dstX > dstY)
        {
            return 1.4f * dstY + 1 * (dstX - dstY);
        }

        return 1.4f * dstX + 1 * (dstY - dstX);
    }

    // Algo de plus court chemin
    private static Dictionary<ModelGridObject, ModelNode> aStar3(ModelEntity mover, ModelMapRuntime map, ModelBattle battle, int startX, int startY, int endX, int endY, List<Obstacle> obstacles)
    {
        Dictionary<ModelGridObject, ModelNode> graphNodes = new Dictionary<ModelGridObject, ModelNode>();
        // Closed nodes are never re-queued, so each node enters the heap at most once and
        // width*height slots are enough.
        MinHeap<ModelNode> pendingQueue = new MinHeap<ModelNode>(map.getWidth() * map.getHeight());

        // Construit tous les noeuds du main Thread (pour limiter les éléments du graph à uniquement ceux utiles), 
        //     on construit ici une liste des noeuds qu'on souhaite analyser, les obstacles ne seront pas crée donc pas analysé
        constructGraphNodeAndQueue(mover, obstacles, map, battle, startX, startY, graphNodes);

        ModelNode startingNode = null;
        ModelNode targetNode = null;
        startingNode = getNode(graphNodes, startX, startY);
        targetNode = getNode(graphNodes, endX, endY);
        if (startingNode != null && targetNode != null)
        {
            ModelNode zeroWeightNode = startingNode;
            List<ModelNode> closeNodes = new List<ModelNode>();
            // Obstacle cells in the graph are closed up front so they are never expanded.
            // obstacles must not be null here, unlike in canWalk.
            foreach (Obstacle obstacle in obstacles)
            {
                ModelNode closeObstacleNode = getNode(graphNodes, obstacle.x, obstacle.y);
                if (closeObstacleNode != null)
                {
                    closeNodes.Add(closeObstacleNode);
                }
            }

            pendingQueue.insertKey(zeroWeightNode);

            while (!pendingQueue.isEmpty())
            {
                ModelNode toAnalyzeNode = pendingQueue.extractMin();

                // Search stops as soon as the target is popped, leaving previousNode links from it
                // back to the start.
                if (toAnalyzeNode.X == targetNode.X && toAnalyzeNode.Y == targetNode.Y)
                {
                    return graphNodes;
                }

                foreach (ModelNode neighborNode in getNeighbors(map, graphNodes, toAnalyzeNode, obstacles))
                {
                    if (!closeNodes.Contains(neighborNode))
                    {
                        // The malus of the node being left is added, so a cell next to an enemy
                        // makes every path through it dearer. Example: leaving a node at cost 2
                        // with malus 1 towards an orthogonal neighbour gives 2 + 1 + 1 = 4.
                        double newCost = toAnalyzeNode.cout + getDistance(toAnalyzeNode, neighborNode) + toAnalyzeNode.malus;
                        bool containsNeighbor = pendingQueue.Contains(neighborNode);

                        // test si le cout est différent ou si les noeuds n'ont pas encore été ajouté à la pendingQueue
                        if (newCost < neighborNode.cout || (!containsNeighbor))
                        {
                            neighborNode.cout = newCost;
                            neighborNode.hCost = getDistance(neighborNode, targetNode);
                            neighborNode.heuristique = neighborNode.cout + neighborNode.hCost;
                            neighborNode.previousNode = toAnalyzeNode;

                            if (!containsNeighbor)
                            {
                                neighborNode.setValue(neighborNode.heuristique);
                                pendingQueue.insertKey(neighborNode);
                            }
                            else
                            {
                                pendingQueue.changeValueOnAKey(neighborNode, (float) neighborNode.heuristique);
                            }
                        }
                    }
                }

                closeNodes.Add(toAnalyzeNode);
            }
        }

        return graphNodes;
    }

    // Methode pour obtenir un ModelNode dans le graph grâce à ses coordonnées X et Y
    private static ModelNode getNode(Dictionary<ModelGridObject, ModelNode> graphNodes, int X, int Y)
    {
        ModelNode building = null;
        foreach (ModelNode node in graphNodes.Values)
        {
            if (node.X == X && node.Y == Y)
            {
                building = node;
            }
        }

        return building;
    }
}
