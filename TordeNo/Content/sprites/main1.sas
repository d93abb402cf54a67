version 1:2
macroSpriteList
bitmap 2:32
filename 20:T:/sprites/main1.png
/bitmap
macroSprite
Name 2:s0
subSprite 20:0 0 16 32 -8 -32 0 0
/macroSprite
macroSprite
Name 2:s1
subSprite 21:16 0 16 32 -8 -32 0 0
/macroSprite
macroSprite
Name 2:s2
subSprite 21:32 0 16 32 -8 -32 0 0
/macroSprite
macroSprite
Name 2:s3
subSprite 21:48 0 16 32 -8 -32 0 0
/macroSprite
macroSprite
Name 2:s4
subSprite 21:64 0 16 32 -8 -32 0 0
/macroSprite
macroSprite
Name 2:s5
subSprite 21:80 0 16 32 -8 -32 0 0
/macroSprite
macroSprite
Name 2:s6
subSprite 21:96 0 16 32 -8 -32 0 0
/macroSprite
macroSprite
Name 2:s7
subSprite 22:112 0 16 32 -8 -32 0 0
/macroSprite
/macroSpriteList
seq
name 2:q0
frame 8:0 1000 0
/seq
seq
name 2:q1
frame 9:1 100 256
frame 9:2 100 512
/seq
seq
name 2:q2
frame 8:3 1000 0
/seq
seq
name 2:q3
frame 8:4 1000 0
/seq
seq
name 2:q4
frame 7:5 150 0
frame 7:0 150 0
/seq
seq
name 2:q5
frame 7:7 100 0
frame 7:7 100 0
frame 7:7 100 0
frame 7:7 100 0
frame 7:7 100 0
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
frame 6:6 60 0
frame 6:6 60 0
frame 6:6 60 0
/seq
seq
name 2:q9
frame 8:0 1000 0
/seq
/macroSpriteList
