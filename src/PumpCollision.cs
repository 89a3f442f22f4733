/*
 * Static overlap tests between actors, the boss, rebound markers and solid map cells, all read
 * from MasterScript.instance. getlimits uses them to find the ends of an actor's path: while the
 * actor overlaps a rebound or wall it steps 0.01 back and records each overlapping position as its
 * min or max. checkpointnow marks one checkpoint active and stores its position in checkx and
 * checky.
 */
using UnityEngine;
using System.Collections.Generic;

public static class PumpCollision{
public static bool acollidesboss(Actor actor){
if(MasterScript.instance.boss==null){
return false;
}
// The box is lopsided around the boss origin, from -0.8 to +5 in x and from -5 to +1 in y, with
// open bounds.
if(actor.x>MasterScript.instance.boss.x-0.8f && actor.x<MasterScript.instance.boss.x+5 && actor.y>MasterScript.instance.boss.y-5 && actor.y<MasterScript.instance.boss.y+1){//Boss detecting.
return true;
}
return false;
}
/// <summary>
/// Returns the index of the first actor of type typ inside an open 2×2 box around actor, or -1 if
/// there is none; actor matches itself if it is in the list.
/// </summary>
public static int acollides(Actor actor,string typ){
for(int i=0;i<MasterScript.instance.actors.Count;i++){
if(MasterScript.instance.actors[i].typ==typ && MasterScript.instance.actors[i].x>actor.x-1 && MasterScript.instance.actors[i].x<actor.x+1 && MasterScript.instance.actors[i].y>actor.y-1 && MasterScript.instance.actors[i].y<actor.y+1){
return i;
}
}
return -1;
}
/// <summary>
/// Returns the first rebound within 0.9 on both axes, or -1 if none.
/// </summary>
public static int arebounds(Actor actor,string typ){
for(int i=0;i<MasterScript.instance.rebounds.Count;i++){
if(MasterScript.instance.rebounds[i].x>actor.x-0.9f && MasterScript.instance.rebounds[i].x<actor.x+0.9f && MasterScript.instance.rebounds[i].y>actor.y-0.9f && MasterScript.instance.rebounds[i].y<actor.y+0.9f){
return i;
}
}
return -1;
}
/// <summary>
/// Collects every actor inside the 2×2 box, including the caller if it is in the list.
/// </summary>
public static Actor[] acollidesall(Actor actor){
List<Actor> retactors=new List<Actor>();
for(int i=0;i<MasterScript.instance.actors.Count;i++){
if(MasterScript.instance.actors[i].x>actor.x-1 && MasterScript.instance.actors[i].x<actor.x+1 && MasterScript.instance.actors[i].y>actor.y-1 && MasterScript.instance.actors[i].y<actor.y+1){
retactors.Add(MasterScript.instance.actors[i]);
}
}
return retactors.ToArray();
}
/// <summary>
/// Example: x=3, y=2 shifts to 2.5 and 1, so the four samples read columns 2 and 3 and rows 1 and
/// 2.
/// </summary>
public static bool overlapssolid(float x,float y){
x-=0.5f;
y-=1;
if(MasterScript.instance.mfget(Mathf.RoundToInt(x-0.45f), Mathf.RoundToInt(y), 0)){return true;}
if(MasterScript.instance.mfget(Mathf.RoundToInt(x+0.45f), Mathf.RoundToInt(y), 0)){return true;}
if(MasterScript.instance.mfget(Mathf.RoundToInt(x-0.45f), Mathf.RoundToInt(y+0.9f), 0)){return true;}
if(MasterScript.instance.mfget(Mathf.RoundToInt(x+0.45f), Mathf.RoundToInt(y+0.9f), 0)){return true;}
return false;
}
public static void getlimits(Actor actor){
// Each end is found once; after it is set, moving that way never scans again.
if(actor.move<0 && actor.minset){
return;
}
if(actor.move>0 && actor.maxset){
return;
}
if(actor.move<0 && actor.minset==false){

// Skeletons and blobs step along x and other types along y. The recorded min is the last
// overlapping spot, and the actor ends just clear of it. With no overlap, minset stays false and a
// later call tries again.
while(arebounds(actor,"airebound")>-1){
actor.minposx=actor.x;
actor.minposy=actor.y;
actor.minset=true;
if(actor.typ=="skeleton" || actor.typ=="blob"){
actor.x=actor.x+0.01f;
}else{
actor.y=actor.y+0.01f;
}
}
while(overlapssolid(actor.x,actor.y)){
actor.minposx=actor.x;
actor.minposy=actor.y;
actor.minset=true;
if(actor.typ=="skeleton" || actor.typ=="blob"){
actor.x=actor.x+0.01f;
}else{
actor.y=actor.y+0.01f;
}
}

}
// Mirrors the min case, stepping down by 0.01 to record the upper end.
if(actor.move>0 && actor.maxset==false){

while(arebounds(actor,"airebound")>-1){
actor.maxposx=actor.x;
actor.maxposy=actor.y;
actor.maxset=true;
if(actor.typ=="skeleton" || actor.typ=="blob"){
actor.x=actor.x-0.01f;
}else{
actor.y=actor.y-0.01f;
}
}
while(overlapssolid(actor.x,actor.y)){
actor.maxposx=actor.x;
actor.maxposy=actor.y;
actor.maxset=true;
if(actor.typ=="skeleton" || actor.typ=="blob"){
actor.x=actor.x-0.01f;
}else{
actor.y=actor.y-0.01f;
}
}

}
}
public static void checkpointnow(Actor checkpoint){
// An already active checkpoint does nothing, and no sound plays.
if(checkpoint.checkpoint==true){
return;
}
// Resets every checkpoint so that only one stays active.
for(int i=0;i<MasterScript.instance.actors.Count;i++){
if(MasterScript.instance.actors[i].typ=="checkpoint"){
MasterScript.instance.actors[i].checkpoint=false;
MasterScript.instance.actors[i].anim=MasterScript.instance.checkstill;
}
}
MasterScript.instance.sfx(6);
checkpoint.checkpoint=true;
checkpoint.anim=MasterScript.instance.checkanim;
MasterScript.instance.checkx=checkpoint.x;
MasterScript.instance.checky=checkpoint.y;
}
}
