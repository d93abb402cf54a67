version 1:2
macroSpriteList
bitmap 2:32
filename 19:T:/sprites/rats.png
/bitmap
macroSprite
Name 2:s0
subSprite 20:0 0 16 16 -8 -16 0 0
/macroSprite
macroSprite
Name 2:s1
subSprite 21:16 0 16 16 -8 -16 0 0
/macroSprite
macroSprite
Name 2:s2
subSprite 21:32 0 16 16 -8 -16 0 0
/macroSprite
macroSprite
Name 2:s3
subSprite 21:48 0 16 16 -8 -16 0 0
/macroSprite
macroSprite
Name 2:s4
subSprite 21:64 0 16 16 -8 -16 0 0
/macroSprite
macroSprite
Name 2:s5
subSprite 21:80 0 16 16 -8 -16 0 0
/macroSprite
/macroSpriteList
seq
name 2:q0
frame 8:0 1000 0
/seq
seq
name 2:q1
frame 7:1 120 0
frame 7:2 120 0
/seq
seq
name 2:q2
frame 8:3 1000 0
/seq
seq
name 2:q3
frame 8:3 1000 0
/seq
seq
name 2:q4
frame 8:0 1000 0
/seq
seq
name 2:q5
frame 8:0 1000 0
/seq
seq
name 2:q6
frame 8:3 1000 0
/seq
seq
name 2:q7
frame 8:0 1000 0
/seq
seq
name 2:q8
frame 7:5 100 0
frame 7:5 100 0
frame 7:5 100 0
frame 7:5 100 0
/seq
seq
name 2:q9
frame 7:4 100 0
frame 7:4 100 0
frame 7:4 100 0
/seq
/macroSpriteList
